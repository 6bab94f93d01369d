// Stand-in for the SMath Studio host (no registry serves it): a plain worksheet window that does the
// host's part of starting a plug-in. It loads the plug-in assembly named on the command line, builds
// the menu from its items, places the regions its actions hand back and forwards input to them.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SMath.Manager;

namespace SMath.Control
{
	public class Worksheet : Form
	{
		private readonly SessionProfile sessionProfile;
		private readonly List<RegionBase> regions = new List<RegionBase>();
		private readonly MenuStrip menu = new MenuStrip();
		private RegionBase focused, hovered, pressed, copied;

		[STAThread]
		public static void Main(string[] args)
		{
			string directory = Path.GetDirectoryName(Path.GetFullPath(args[0]));
			AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
			{
				string path = Path.Combine(directory, new AssemblyName(e.Name).Name + ".dll");
				return File.Exists(path) ? Assembly.LoadFrom(path) : null;
			};

			var plugins = Assembly.LoadFrom(args[0]).GetTypes()
				.Where(t => typeof(IPluginCustomRegion).IsAssignableFrom(t) && !t.IsAbstract)
				.Select(t => (IPluginCustomRegion)Activator.CreateInstance(t)).ToList();
			foreach (var plugin in plugins)
				plugin.Initialize();

			// The worksheet's decimal symbol follows the current culture.
			var profile = new SessionProfile { DecimalSymbol = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0] };
			Application.Run(new Worksheet(profile, plugins));

			foreach (var plugin in plugins)
				plugin.Dispose();
		}

		public Worksheet(SessionProfile sessionProfile, IEnumerable<IPluginCustomRegion> plugins)
		{
			this.sessionProfile = sessionProfile;
			Text = "Worksheet";
			BackColor = Color.White;
			ClientSize = new Size(480, 360);
			DoubleBuffered = true;
			foreach (var plugin in plugins)
				menu.Items.AddRange(plugin.GetMenuItems(sessionProfile).Select(MenuItem).ToArray());
			Controls.Add(menu);
			MainMenuStrip = menu;
		}

		private ToolStripMenuItem MenuItem(MenuButton button)
		{
			var item = new ToolStripMenuItem(button.Text, button.Icon);
			item.DropDownItems.AddRange(button.Children.Select(MenuItem).ToArray());
			if (button.Action != null)
			{
				item.Click += (sender, e) =>
				{
					var args = new MenuButtonArgs(sessionProfile);
					button.Action(args);
					if (args.CurrentRegion != null)
						Place(args.CurrentRegion);
				};
			}
			return item;
		}

		/// <summary>Places a region below the last one, lays it out and draws it.</summary>
		private void Place(RegionBase region)
		{
			var last = regions.LastOrDefault();
			region.Location = new Point(20, last == null ? menu.Bottom + 20 : last.Location.Y + last.Size.Height + 20);
			region.Sheet = this;
			regions.Add(region);
			region.PrePainter();
			region.Invalidate();
		}

		internal void Redraw(RegionBase region)
		{
			// A region may ask from any thread, so the call goes through the window's thread.
			if (IsHandleCreated)
				BeginInvoke((Action)(() => Invalidate(new Rectangle(0, region.Location.Y, ClientSize.Width, region.Size.Height))));
		}

		private RegionBase RegionAt(Point point)
		{
			return regions.LastOrDefault(r => new Rectangle(r.Location, r.Size).Contains(point));
		}

		private static MouseEventArgs Local(MouseEventArgs e, RegionBase region)
		{
			return new MouseEventArgs(e.Button, e.Clicks, e.X - region.Location.X, e.Y - region.Location.Y, e.Delta);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			foreach (var region in regions)
			{
				var place = new Rectangle(region.Location, region.Size);
				if (place.IntersectsWith(e.ClipRectangle))
					region.OnPaint(new PaintEventArgs(e.Graphics, place));
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			pressed = RegionAt(e.Location);
			if (focused != pressed)
			{
				if (focused != null)
					focused.OnLostFocus(EventArgs.Empty);
				focused = pressed;
				if (focused != null)
					focused.OnGotFocus(EventArgs.Empty);
			}
			if (pressed != null)
				pressed.OnMouseDown(Local(e, pressed));
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (pressed != null)
				pressed.OnMouseUp(Local(e, pressed));
			pressed = null;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			var region = RegionAt(e.Location);
			if (hovered != region && hovered != null)
				hovered.OnMouseLeave(EventArgs.Empty);
			hovered = region;
			if (region != null)
				region.OnMouseMove(Local(e, region));
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			if (hovered != null)
				hovered.OnMouseLeave(e);
			hovered = null;
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			var region = RegionAt(e.Location);
			if (region != null)
				region.OnMouseWheel(Local(e, region));
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if (keyData == (Keys.Control | Keys.C) && focused != null)
				copied = focused.Clone();
			else if (keyData == (Keys.Control | Keys.V) && copied != null)
				Place(copied.Clone());
			else
				return base.ProcessCmdKey(ref msg, keyData);
			return true;
		}
	}
}
