using System;
using SMath.Control;
using SMath.Manager;
using MouseEventArgs = System.Windows.Forms.MouseEventArgs;

namespace NumericUpDownRegion
{
	/// <summary>
	/// The region Implementer places on the worksheet: joins the worksheet's input to the canvas.
	/// </summary>
	public class NumericUpDownRegion : NumericUpDownCanvas
	{
		public NumericUpDownRegion(SessionProfile sessionProfile) : base(sessionProfile)
		{
		}

		public NumericUpDownRegion(NumericUpDownRegion region) : base(region)
		{
		}

		public override RegionBase Clone()
		{
			return new NumericUpDownRegion(this);
		}
	}
}
