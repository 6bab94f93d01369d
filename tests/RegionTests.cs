/*
 * Tests a region as the worksheet would see it: Place runs the plug-in's menu action and lays out
 * the region it hands back, and the helpers feed mouse events in region coordinates. The cases
 * cover stepping by press, hold, wheel and limits, the number text, widening, cloning and focus
 * drawing, several of them timed with real Thread.Sleep waits.
 */
using System.Collections.Concurrent;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using SMath.Control;
using SMath.Manager;
using Xunit;

namespace NumericUpDownRegion.Tests
{
	/// <summary>
	/// Drives a region placed by Implementer's menu action through the hooks the worksheet calls,
	/// in the region's own coordinates (at width 102 the buttons start at x = 78).
	/// </summary>
	public class RegionTests
	{
		/// <summary>
		/// x = 85 lies in the button column, y = 8 in the upper button and y = 19 in the lower one;
		/// Off at x = 20 lies over the text.
		/// </summary>
		private static readonly Point Up = new Point(85, 8), Down = new Point(85, 19), Off = new Point(20, 10);

		private static NumericUpDownRegion Place(char decimalSymbol = '.')
		{
			var implementer = new Implementer();
			implementer.Initialize();
			var args = new MenuButtonArgs(new SessionProfile { DecimalSymbol = decimalSymbol });
			implementer.GetMenuItems(args.SessionProfile)[0].Children[0].Action(args);
			var region = Assert.IsType<NumericUpDownRegion>(args.CurrentRegion);
			// Lays the region out as the worksheet's Place does, before any point is tested
			// against its buttons.
			region.PrePainter();
			return region;
		}

		private static MouseEventArgs At(Point point, int delta = 0)
		{
			return new MouseEventArgs(MouseButtons.Left, 1, point.X, point.Y, delta);
		}

		private static void Click(RegionBase region, Point point)
		{
			// The move comes first because a press steps only the hovered button: after
			// OnMouseLeave clears the hover, a press at Up steps nothing.
			region.OnMouseMove(At(point));
			region.OnMouseDown(At(point));
			region.OnMouseUp(At(point));
		}

		[Fact]
		public void PressStepsAtOnceAndHoldingRepeatsFasterAfterTheFirstSecond()
		{
			var region = Place();
			Click(region, Up);
			Assert.Equal(1, region.Value);

			region.OnMouseMove(At(Down));
			region.OnMouseDown(At(Down));
			Assert.Equal(0, region.Value);
			// Held for 2.5 s, Down must reach -5 or lower: one step comes on the press, and the
			// test expects faster repeats after the first second to supply the rest.
			Thread.Sleep(2500);
			Assert.True(region.Value <= -5, "held for 2.5 s: " + region.Value);
			region.OnMouseUp(At(Down));

			Thread.Sleep(200);
			decimal released = region.Value;
			Thread.Sleep(300);
			Assert.Equal(released, region.Value);

			// Release puts the first repeat back to a second away.
			region.OnMouseDown(At(Down));
			// 400 ms is under a second, so only the press's own step lands, giving released - 1.
			Thread.Sleep(400);
			Assert.Equal(released - 1, region.Value);
			region.OnMouseUp(At(Down));

			// Repeats run on the thread that placed the region, when its context runs them.
			var context = new QueueContext();
			// The context is installed before Place, so the region's repeats are queued here:
			// after 1.2 s Value shows only the press's step, 1, until RunPosted brings it to 2.
			SynchronizationContext.SetSynchronizationContext(context);
			var held = Place();
			held.OnMouseMove(At(Up));
			held.OnMouseDown(At(Up));
			Thread.Sleep(1200);
			Assert.Equal(1, held.Value);
			context.RunPosted();
			Assert.Equal(2, held.Value);
			held.OnMouseUp(At(Up));
		}

		private class QueueContext : SynchronizationContext
		{
			private readonly ConcurrentQueue<System.Action> posted = new ConcurrentQueue<System.Action>();

			public override void Post(SendOrPostCallback callback, object state)
			{
				posted.Enqueue(() => callback(state));
			}

			public void RunPosted()
			{
				while (posted.TryDequeue(out var action))
					action();
			}
		}

		[Fact]
		public void PressOffTheButtonsOrAfterLeavingStepsNothing()
		{
			var region = Place();
			Click(region, Off);
			Assert.Equal(0, region.Value);

			region.OnMouseMove(At(Up));
			Assert.Equal(NumericUpDownCanvas.Buttons.Up, region.ButtonHover);
			region.OnMouseLeave(System.EventArgs.Empty);
			Assert.Equal(NumericUpDownCanvas.Buttons.None, region.ButtonHover);
			region.OnMouseDown(At(Up));
			region.OnMouseUp(At(Up));
			Assert.Equal(0, region.Value);
		}

		[Fact]
		public void WheelStepsByIncrementAndPressesCountAgainOnceItSettles()
		{
			var region = Place();
			// Each ±120 wheel notch steps once by Increment: 0 + 0.5, then minus 0.5 twice, gives
			// -0.5.
			region.Increment = 0.5m;
			region.OnMouseWheel(At(Off, 120));
			Assert.Equal(0.5m, region.Value);
			region.OnMouseWheel(At(Off, -120));
			region.OnMouseWheel(At(Off, -120));
			Assert.Equal(-0.5m, region.Value);

			// Right after the wheel a click steps nothing; after 1.5 s of rest the same click
			// takes -0.5 to 0.
			Click(region, Up);
			Assert.Equal(-0.5m, region.Value);
			Thread.Sleep(1500);
			Click(region, Up);
			Assert.Equal(0, region.Value);
		}

		[Fact]
		public void LimitsClampTheValueAndMinimumWinsOverMaximum()
		{
			var region = Place();
			region.UseMaxValue = true;
			region.MaxValue = 1;
			Click(region, Up);
			Click(region, Up);
			Assert.Equal(1, region.Value);

			region.UseMinValue = true;
			region.MinValue = 0;
			Click(region, Down);
			Click(region, Down);
			Assert.Equal(0, region.Value);

			// MinValue 3 now exceeds MaxValue 1, and a Down step lands on 3, so the minimum is
			// applied last.
			region.MinValue = 3;
			Click(region, Down);
			Assert.Equal(3, region.Value);
		}

		[Fact]
		public void TextGroupsWithThinSpacesAndUsesTheSessionsDecimalSymbol()
		{
			var region = Place(',');
			region.DecimalPlaces = 2;
			region.Value = 1233.5m;
			Click(region, Up);
			// 1233.5 steps to 1234.5, shown with two decimals, the session's ',' and thin spaces
			// both as group separator and at each end.
			Assert.Equal("\u20091\u2009234,50\u2009", region.Text);
		}

		[Fact]
		public void WideTextWidensTheRegionAndMovesItsButtons()
		{
			var region = Place();
			region.Value = 1000000000000000m;
			Click(region, Up);
			Assert.True(region.Size.Width > 102, "width " + region.Size.Width);
			Assert.Equal(region.Size.Width - 24, region.ClickZoneUp.X);

			// The up zone keeps 24 pixels from the right edge, so width - 14 still hits it and
			// steps 10^15 + 1 to 10^15 + 2.
			Click(region, new Point(region.Size.Width - 14, 8));
			Assert.Equal(1000000000000002m, region.Value);
		}

		[Fact]
		public void CloneKeepsEverySettingAndStillSteps()
		{
			var region = Place();
			region.UseMaxValue = true;
			region.MaxValue = 7;
			region.UseMinValue = true;
			region.MinValue = 1;
			region.DecimalPlaces = 1;
			region.Increment = 2;
			Click(region, Up);

			var copy = Assert.IsType<NumericUpDownRegion>(region.Clone());
			copy.PrePainter();
			Assert.Equal(new object[] { 2m, 7m, true, 1m, true, 1, 2m, "\u20092.0\u2009", region.Size, StringAlignment.Center },
				new object[] { copy.Value, copy.MaxValue, copy.UseMaxValue, copy.MinValue, copy.UseMinValue, copy.DecimalPlaces, copy.Increment, copy.Text, copy.Size, copy.ValueSF.LineAlignment });

			// Steps of 2 from 2 stop at MaxValue 7 while the original stays at 2, so the copy
			// shares no value with it.
			Click(copy, Up);
			Click(copy, Up);
			Click(copy, Up);
			Assert.Equal(7, copy.Value);
			Assert.Equal(2, region.Value);
		}

		[Fact]
		public void WheelUpShowsTheUpButtonPressedOnlyWhileFocused()
		{
			var region = Place();
			region.OnGotFocus(System.EventArgs.Empty);
			region.OnMouseWheel(At(Off, 120));
			// While focused, a wheel step up paints the up button dark grey and leaves the down
			// button white.
			Assert.Equal(Color.FromArgb(60, 60, 60).ToArgb(), PixelAt(region, new Point(region.Size.Width - 14, 8)));
			Assert.Equal(Color.White.ToArgb(), PixelAt(region, new Point(region.Size.Width - 14, 19)));

			region.OnLostFocus(System.EventArgs.Empty);
			Assert.Equal(Color.White.ToArgb(), PixelAt(region, new Point(region.Size.Width - 14, 8)));
		}

		private static int PixelAt(RegionBase region, Point point)
		{
			using (var bitmap = new Bitmap(region.Size.Width, region.Size.Height))
			{
				using (var graphics = Graphics.FromImage(bitmap))
					region.OnPaint(new PaintEventArgs(graphics, new Rectangle(Point.Empty, region.Size)));
				return bitmap.GetPixel(point.X, point.Y).ToArgb();
			}
		}
	}
}
