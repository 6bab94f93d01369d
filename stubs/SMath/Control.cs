// Stand-in for the SMath Studio host (no registry serves it): the menu and region types of
// SMath.Control that the plug-in uses. The worksheet (Worksheet.cs) calls the region hooks.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SMath.Manager;
using SMath.Math;

namespace SMath.Control
{
	public enum MenuButtonBehavior
	{
		None,
		AutoClose
	}

	public class MenuButton
	{
		public MenuButton(string text) : this(text, null)
		{
		}

		public MenuButton(string text, Action<MenuButtonArgs> action)
		{
			Text = text;
			Action = action;
		}

		public string Text { get; }
		public Action<MenuButtonArgs> Action { get; }
		public MenuButtonBehavior Behavior { get; set; }
		public Image Icon { get; set; }
		public List<MenuButton> Children { get; } = new List<MenuButton>();

		public void AppendChild(MenuButton child)
		{
			Children.Add(child);
		}
	}

	public class MenuButtonArgs
	{
		public MenuButtonArgs(SessionProfile sessionProfile)
		{
			SessionProfile = sessionProfile;
		}

		public SessionProfile SessionProfile { get; }

		/// <summary>The region a menu action hands back for the worksheet to place.</summary>
		public RegionBase CurrentRegion { get; set; }
	}

	/// <summary>
	/// A region on the worksheet. Mouse events come in the region's own coordinates; OnPaint gets
	/// the worksheet's Graphics with ClipRectangle set to the region's place on the sheet.
	/// </summary>
	public abstract class RegionBase
	{
		internal Worksheet Sheet;
		internal Point Location;

		protected RegionBase(SessionProfile sessionProfile)
		{
			SessionProfile = sessionProfile;
		}

		protected RegionBase(RegionBase region) : this(region.SessionProfile)
		{
		}

		public SessionProfile SessionProfile { get; }
		public Size Size { get; set; }
		public bool Border { get; set; }

		public Rectangle InnerBounds
		{
			get { return new Rectangle(Point.Empty, Size); }
		}

		public abstract RegionBase Clone();

		public virtual void OnPaint(PaintEventArgs e)
		{
		}

		public virtual void OnMouseDown(MouseEventArgs e)
		{
		}

		public virtual void OnMouseUp(MouseEventArgs e)
		{
		}

		public virtual void OnMouseMove(MouseEventArgs e)
		{
		}

		public virtual void OnMouseWheel(MouseEventArgs e)
		{
		}

		public virtual void OnMouseLeave(EventArgs e)
		{
		}

		public virtual void OnGotFocus(EventArgs e)
		{
		}

		public virtual void OnLostFocus(EventArgs e)
		{
		}

		protected virtual void Resize()
		{
		}

		/// <summary>Lays the region out before it is drawn.</summary>
		public void PrePainter()
		{
			Resize();
		}

		/// <summary>Redraws the region's place on the worksheet; safe from any thread.</summary>
		public void Invalidate()
		{
			if (Sheet != null)
				Sheet.Redraw(this);
		}
	}

	public abstract class RegionEvaluable : RegionBase
	{
		protected RegionEvaluable(SessionProfile sessionProfile) : base(sessionProfile)
		{
		}

		protected RegionEvaluable(RegionEvaluable region) : base(region)
		{
		}

		public abstract void OnEvaluation(Store store);
	}
}
