/*
 * Draws a numeric up-down box in an SMath region and steps a decimal Value by Increment when its
 * up or down button is clicked or held, or when the mouse wheel turns. The input methods share
 * ButtonHover, which CheckHover sets, and the ButtonEvent flags; OnPaint reads both to choose each
 * button's look. UpdateValue is the single path that changes Value: it steps, clamps, reformats
 * Text through ValueToString and resizes the control to fit. Two System.Timers timers drive
 * held-button repeats and the reset after wheel turns, and their ticks are posted back to the
 * region's thread.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Threading;
using System.Timers;
using SMath.Control;
using SMath.Manager;
using SMath.Math;
using Brush = System.Drawing.Brush;
using Image = System.Drawing.Image;
using Pen = System.Drawing.Pen;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using SolidBrush = System.Drawing.SolidBrush;
using Timer = System.Timers.Timer;
using PaintEventArgs = System.Windows.Forms.PaintEventArgs;
using MouseEventArgs = System.Windows.Forms.MouseEventArgs;

namespace NumericUpDownRegion
{
	public class NumericUpDownCanvas : RegionEvaluable
	{
		/// <summary>
		/// Hit boxes of 20 by 9 pixels. Resize places them at the right edge: at the default width
		/// of 102 both start at x 78, the up box at y 4 and the down box at y 14.
		/// </summary>
		public RectangleF ClickZoneDown = new RectangleF(0, 0, 20, 9);
		public RectangleF ClickZoneUp = new RectangleF(0, 0, 20, 9);

		public Font ValueFont = new Font(FontFamily.GenericMonospace, 10);
		public StringFormat ValueSF = new StringFormat();

		public Buttons ButtonHover;
		/// <summary>
		/// MouseDown can coexist with a wheel flag, but UpdateOnMouseWheel never leaves both wheel
		/// flags set at once.
		/// </summary>
		public ButtonEvents ButtonEvent;

		/// <summary>
		/// First repeat comes 1000 ms after press. UpdateOnButtonPressed then drops the interval to
		/// 50 ms, and release or leaving the buttons restores 1000 ms. Elapsed is raised on a
		/// thread-pool thread; OnRegionThread hands each tick to the thread that made the region.
		/// </summary>
		private Timer ButtonPressedTimer = new Timer(1000);
		private Timer MouseWheelTimer = new Timer(500);
		/// <summary>
		/// Captured on the constructing thread. If that thread has no context it is null, and timer
		/// handlers then run directly on the timer's thread.
		/// </summary>
		private readonly SynchronizationContext RegionContext = SynchronizationContext.Current;

		public decimal Value { get; set; }

		public decimal MaxValue { get; set; }
		public bool UseMaxValue { get; set; }

		public decimal MinValue { get; set; }
		public bool UseMinValue { get; set; }

		public int DecimalPlaces { get; set; }

		public decimal Increment { get; set; }

		public string Text { get; set; }

		public Size ControlSize { get; set; }

		private Color FrameColor = Color.White;
		private Color InnerColor = Color.FromArgb(255, 32, 32, 47);
		private Color GlossyColor = Color.FromArgb(255, 240, 240, 240);

		private Color TextBgColor = Color.White;
		private Color TextFgColor = Color.Black;

		private Color ButtonStatusUpColor = Color.White;
		private Color ButtonStatusHoverColor = Color.FromArgb(255, 240, 240, 240);
		private Color ButtonStatusDownColor = Color.FromArgb(255, 60, 60, 60);

		private int FrameWidth = 3;
		private int FrameBorder = 1;

		public bool IsFocused = false;

		public NumericUpDownCanvas(SessionProfile sessionProfile) : base(sessionProfile)
		{
			DecimalPlaces = 0;

			Value = 0;
			MaxValue = 100;
			UseMaxValue = false;
			MinValue = 0;

			UseMinValue = false;
			ValueToString();

			Increment = 1;

			ValueSF.Alignment = StringAlignment.Near;
			ValueSF.LineAlignment = StringAlignment.Center;

			// The default size is 102 by 27 pixels: 3 * 31 + 2 * 3 + 3 * 1 wide and 18 + 2 * 3 + 3
			// * 1 high.
			ControlSize = new Size(3 * 31 + 2 * FrameWidth + 3 * FrameBorder, 18 + 2 * FrameWidth + 3 * FrameBorder);

			base.Size = ControlSize;

			ButtonPressedTimer.Elapsed += (sender, e) => OnRegionThread(UpdateOnButtonPressed, sender, e);
			MouseWheelTimer.Elapsed += (sender, e) => OnRegionThread(ResetAfterMouseWheel, sender, e);
		}

		/// <summary>
		/// Copies settings and layout but not focus, hover or flags, so a clone starts idle. It
		/// gets fresh timers from the field initializers, and its RegionContext comes from the
		/// thread that runs the clone.
		/// </summary>
		public NumericUpDownCanvas(NumericUpDownCanvas region) : base(region)
		{
			Value = region.Value;
			MaxValue = region.MaxValue;
			UseMaxValue = region.UseMaxValue;
			MinValue = region.MinValue;
			UseMinValue = region.UseMinValue;
			DecimalPlaces = region.DecimalPlaces;
			Increment = region.Increment;
			Text = (string) region.Text.Clone();
			ValueSF = (StringFormat) region.ValueSF.Clone();
			ControlSize = region.ControlSize;
			ClickZoneDown = region.ClickZoneDown;
			ClickZoneUp = region.ClickZoneUp;

			Size = ControlSize;

			ButtonPressedTimer.Elapsed += (sender, e) => OnRegionThread(UpdateOnButtonPressed, sender, e);
			MouseWheelTimer.Elapsed += (sender, e) => OnRegionThread(ResetAfterMouseWheel, sender, e);
		}

		public override RegionBase Clone()
		{
			return new NumericUpDownCanvas(this);
		}

		[Flags]
		public enum ButtonEvents
		{
			None = 0,
			MouseDown = 0x001,
			MouseWheelIncrease = 0x002,
			MouseWheelDecrease = 0x004
		}

		public enum Buttons
		{
			None = 0,
			Up = 1,
			Down = 2
		}

		public override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			Border = false;
			// Positions come from the clip rectangle's origin and sizes from InnerBounds; the text
			// area leaves 21 pixels on the right for the buttons.
			RectangleF InnerFrame = new RectangleF(e.ClipRectangle.X + FrameWidth, e.ClipRectangle.Y + FrameWidth,InnerBounds.Width - 2 * FrameWidth, InnerBounds.Height - 2 * FrameWidth);
			e.Graphics.FillRectangle(new SolidBrush(InnerColor),InnerFrame);

			RectangleF TextArea = new RectangleF(e.ClipRectangle.X + (FrameWidth + FrameBorder), e.ClipRectangle.Y + (FrameWidth + FrameBorder), (InnerBounds.Width - 21) - 2 * (FrameWidth + FrameBorder), 19);
			e.Graphics.FillRectangle(new SolidBrush(TextBgColor), TextArea);

			RectangleF GlossyPartUp = new RectangleF(e.ClipRectangle.Right - 20 - (FrameWidth + FrameBorder), e.ClipRectangle.Y + (FrameWidth + FrameBorder), 20, 9);
			// Unfocused, the button is always drawn plain. Focused, a wheel-up flag or a press
			// while hovering Up draws it pressed with the white arrow, and hovering alone uses the
			// hover colour.
			if (IsFocused)
			{
				if (((ButtonEvent & ButtonEvents.MouseWheelIncrease) == ButtonEvents.MouseWheelIncrease) || (ButtonHover == Buttons.Up && (ButtonEvent & ButtonEvents.MouseDown) == ButtonEvents.MouseDown))
				{
					e.Graphics.FillRectangle(new SolidBrush(ButtonStatusDownColor), GlossyPartUp);
					e.Graphics.DrawImage(Resources.up_white, GlossyPartUp.Location);
				}
				else if (ButtonHover == Buttons.Up)
				{
					e.Graphics.FillRectangle(new SolidBrush(ButtonStatusHoverColor), GlossyPartUp);
					e.Graphics.DrawImage(Resources.up_black, GlossyPartUp.Location);
				}
				else
				{
					e.Graphics.FillRectangle(new SolidBrush(ButtonStatusUpColor), GlossyPartUp);
					e.Graphics.DrawImage(Resources.up_black, GlossyPartUp.Location);
				}
			}
			else
			{
				e.Graphics.FillRectangle(new SolidBrush(ButtonStatusUpColor), GlossyPartUp);
				e.Graphics.DrawImage(Resources.up_black, GlossyPartUp.Location);
			}

			// Same rules as the up button, 10 pixels lower, keyed to the wheel-down flag and Down
			// hover.
			RectangleF GlossyPartDown = new RectangleF(e.ClipRectangle.Right - 20 - (FrameWidth + FrameBorder), e.ClipRectangle.Y + 10 + (FrameWidth + FrameBorder), 20, 9);
			if (IsFocused)
			{
				if (((ButtonEvent & ButtonEvents.MouseWheelDecrease) == ButtonEvents.MouseWheelDecrease) || (ButtonHover == Buttons.Down && (ButtonEvent & ButtonEvents.MouseDown) == ButtonEvents.MouseDown))
				{
					e.Graphics.FillRectangle(new SolidBrush(ButtonStatusDownColor), GlossyPartDown);
					e.Graphics.DrawImage(Resources.down_white, GlossyPartDown.Location);
				}
				else if (ButtonHover == Buttons.Down)
				{
					e.Graphics.FillRectangle(new SolidBrush(ButtonStatusHoverColor), GlossyPartDown);
					e.Graphics.DrawImage(Resources.down_black, GlossyPartDown.Location);
				}
				else
				{
					e.Graphics.FillRectangle(new SolidBrush(ButtonStatusUpColor), GlossyPartDown);
					e.Graphics.DrawImage(Resources.down_black, GlossyPartDown.Location);
				}
			}
			else
			{
				e.Graphics.FillRectangle(new SolidBrush(ButtonStatusUpColor), GlossyPartDown);
				e.Graphics.DrawImage(Resources.down_black, GlossyPartDown.Location);
			}

			e.Graphics.DrawString(Text, ValueFont, new SolidBrush(TextFgColor), TextArea, ValueSF);
		}

		protected override void Resize()
		{
			Size = ControlSize;

			// Each zone sits 24 pixels (20 plus frame width and border) in from the right edge of
			// ControlSize, and the down zone is 10 pixels below the up zone.
			ClickZoneDown.Location = new PointF(ControlSize.Width - 20 - (FrameWidth + FrameBorder), 10 + (FrameWidth + FrameBorder));
			ClickZoneUp.Location = new PointF(ControlSize.Width - 20 - (FrameWidth + FrameBorder), (FrameWidth + FrameBorder));
	
			base.Resize();
		}

		public override void OnEvaluation(Store store)
		{
		}

		public override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);

			// Presses are ignored while a wheel flag is still set, that is, for up to 500 ms after
			// the last notch.
			if (((ButtonEvent & ButtonEvents.MouseWheelDecrease) != ButtonEvents.MouseWheelDecrease) && ((ButtonEvent & ButtonEvents.MouseWheelIncrease) != ButtonEvents.MouseWheelIncrease))
			{
				// The flag is set even off the buttons, but only a press over a button steps at
				// once and starts the repeat timer.
				ButtonEvent |= ButtonEvents.MouseDown;

				if (ButtonHover != Buttons.None)
				{
					ButtonPressedTimer.Start();
					UpdateValue();
				}
			}
		}

		public override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);

			ButtonEvent &= ~ButtonEvents.MouseDown;

			if (ButtonPressedTimer.Enabled)
			{
				ButtonPressedTimer.Stop();

				if (ButtonPressedTimer.Interval != 1000)
				{
					ButtonPressedTimer.Interval = 1000;
				}
			}

			// Redraw in either case, so a released button no longer shows pressed.
			Invalidate();
		}

		public void UpdateValue()
		{
			// An Up hover or a wheel-up flag wins, and a step down happens only when neither
			// holds. With no hover and no wheel flag, Value is unchanged but is still reformatted
			// and redrawn.
			if(ButtonHover == Buttons.Up || (ButtonEvent & ButtonEvents.MouseWheelIncrease) == ButtonEvents.MouseWheelIncrease)
			{
				Value += Increment;
			}
			else if(ButtonHover == Buttons.Down || (ButtonEvent & ButtonEvents.MouseWheelDecrease) == ButtonEvents.MouseWheelDecrease)
			{
				Value -= Increment;
			}

			// Max is clamped before min, so when both limits are on and MinValue exceeds MaxValue,
			// the result is MinValue.
			if(UseMaxValue)
			{
				if(Value > MaxValue)
					Value = MaxValue;
			}

			if(UseMinValue)
			{
				if(Value < MinValue)
					Value = MinValue;
			}

			ValueToString();

			Size TextSize = new Size(1, 1);

			using (Bitmap bmp = new Bitmap(1, 1))
			using (Graphics g = Graphics.FromImage(bmp))
			{
				TextSize = g.MeasureString(Text, ValueFont).ToSize();
			}

			// Text wider than 93 pixels sets the width to text width plus 32, so 120 gives 152 by
			// 27; anything narrower falls back to the default 102 by 27.
			if (TextSize.Width > 3 * 31)
			{
				ControlSize = new Size(TextSize.Width + 24 + 2 * (FrameWidth + FrameBorder), 19 + 2 * (FrameWidth + FrameBorder));
			}
			else
			{
				ControlSize = new Size(3 * 31 + 2 * FrameWidth + 3 * FrameBorder, 18 + 2 * FrameWidth + 3 * FrameBorder);
			}

			// Size and PrePainter are touched only when the width differs, so steps that keep the
			// same width just repaint.
			if (Size.Width != ControlSize.Width)
			{
				Size = ControlSize;
				PrePainter();
			}

			Invalidate();
		}

		public void ValueToString()
		{
			// Formats with "N" and DecimalPlaces digits in the invariant culture, padded with thin
			// spaces. For example, 1234.5 with two places gives 1,234.50, then 1 234.50 with a
			// thin space, then 1 234,50 where the session symbol is a comma.
			Text = String.Format(System.Globalization.CultureInfo.InvariantCulture, "\u2009{0:N" + DecimalPlaces.ToString() + "}\u2009",  Value);
			// Commas are replaced before the point, so a comma decimal symbol is not turned into a
			// thin space.
			Text = Text.Replace(',', '\u2009');
			Text = Text.Replace('.',SessionProfile.DecimalSymbol);
		}

		public void CheckHover(MouseEventArgs e)
		{
			Buttons currentHoverButton = Buttons.None;

			if(ClickZoneUp.Contains(e.Location))
			{
				currentHoverButton = Buttons.Up;
			}
			else if(ClickZoneDown.Contains(e.Location))
			{
				currentHoverButton = Buttons.Down;
			}
			else
			{
				// Off both zones, hover keeps its previous value while a wheel flag is set and no
				// press is held; otherwise it becomes None.
				if (((ButtonEvent & ButtonEvents.MouseWheelDecrease) == ButtonEvents.MouseWheelDecrease) || ((ButtonEvent & ButtonEvents.MouseWheelIncrease) == ButtonEvents.MouseWheelIncrease))
				{
					if ((ButtonEvent & ButtonEvents.MouseDown) != ButtonEvents.MouseDown)
					{
						currentHoverButton = ButtonHover;
					}
				}

				// Dragging a held press off the buttons puts the repeat back to 1000 ms. The timer
				// keeps running, but with hover None its ticks leave Value unchanged until the
				// pointer returns to a button.
				if((ButtonEvent & ButtonEvents.MouseDown) == ButtonEvents.MouseDown && ((ButtonEvent & ButtonEvents.MouseWheelDecrease) != ButtonEvents.MouseWheelDecrease) && ((ButtonEvent & ButtonEvents.MouseWheelIncrease) != ButtonEvents.MouseWheelIncrease))
					if (ButtonPressedTimer.Interval != 1000)
					{
						ButtonPressedTimer.Interval = 1000;
					}
			}

			if (ButtonHover != currentHoverButton)
			{
				ButtonHover = currentHoverButton;
				Invalidate();
			}
		}

		public void UpdateOnMouseWheel(int wheelDelta)
		{
			// Ignored while the mouse button is held. A positive delta steps up, and zero or a
			// negative delta steps down.
			if ((ButtonEvent & ButtonEvents.MouseDown) != ButtonEvents.MouseDown)
			{
				if (wheelDelta > 0)
				{
					ButtonEvent |= ButtonEvents.MouseWheelIncrease;
					ButtonEvent &= ~ButtonEvents.MouseWheelDecrease;
				}
				else
				{
					ButtonEvent |= ButtonEvents.MouseWheelDecrease;
					ButtonEvent &= ~ButtonEvents.MouseWheelIncrease;
				}

				// Each notch restarts the 500 ms wait after which the wheel flag clears.
				MouseWheelTimer.Stop();
				MouseWheelTimer.Start();
				UpdateValue();
			}
		}

		public void ResetButtonAttributes()
		{
			ButtonHover = Buttons.None;
			ButtonEvent = ButtonEvents.None;
		}

		/// <summary>
		/// Runs once 500 ms pass without a notch. It clears hover and all flags, so OnPaint drops
		/// the pressed look and OnMouseDown accepts presses again.
		/// </summary>
		public void ResetAfterMouseWheel(object sender, ElapsedEventArgs e)
		{
			MouseWheelTimer.Stop();
			ResetButtonAttributes();
			Invalidate();
		}

		/// <summary>
		/// Post queues the handler asynchronously, so a tick can arrive after the timer has been
		/// stopped.
		/// </summary>
		private void OnRegionThread(ElapsedEventHandler handler, object sender, ElapsedEventArgs e)
		{
			if (RegionContext != null)
				RegionContext.Post(state => handler(sender, e), null);
			else
				handler(sender, e);
		}

		public void UpdateOnButtonPressed(object sender, ElapsedEventArgs e)
		{
			// A tick that was already on its way when the button was released does nothing.
			if (!ButtonPressedTimer.Enabled)
				return;

			UpdateValue();

			if (ButtonPressedTimer.Interval == 1000)
			{
				ButtonPressedTimer.Interval = 50;
			}
		}		
	}
}
