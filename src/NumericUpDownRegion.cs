/*
 * Joins the worksheet's input hooks to the up-down canvas. Each override runs the base hook first,
 * then a canvas step: a hover check on move, stepping by the wheel delta, resetting button state
 * on leave, or setting IsFocused on a focus change. Where the look changes, it then asks for a
 * redraw.
 */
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

		public override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			CheckHover(e);
		}

		public override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			UpdateOnMouseWheel(e.Delta);
		}

		public override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			ResetButtonAttributes();
			Invalidate();
		}

		public override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			// IsFocused is set before Invalidate so that the redraw already paints the focused
			// look.
			IsFocused = true;
			Invalidate();
		}

		public override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			IsFocused = false;
			Invalidate();
		}
	}
}
