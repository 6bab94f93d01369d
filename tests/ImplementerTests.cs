/*
 * Checks that after Initialize the plug-in declares exactly one dependence, named after the host,
 * and offers one menu group, Controls, holding one auto-closing item with a 16 by 16 bitmap icon.
 */
using System.Drawing;
using SMath.Control;
using SMath.Manager;
using Xunit;

namespace NumericUpDownRegion.Tests
{
	public class ImplementerTests
	{
		[Fact]
		public void InitializeDeclaresTheHostAndTheMenuOffersTheRegion()
		{
			var implementer = new Implementer();
			implementer.Initialize();

			Assert.Equal("SMath Studio", Assert.Single(implementer.Dependences).Name);

			var group = Assert.Single(implementer.GetMenuItems(new SessionProfile()));
			Assert.Equal("Controls", group.Text);
			var item = Assert.Single(group.Children);
			Assert.Equal("Numeric up-down", item.Text);
			Assert.Equal(MenuButtonBehavior.AutoClose, item.Behavior);
			var icon = Assert.IsType<Bitmap>(item.Icon);
			Assert.Equal(new Size(16, 16), icon.Size);
		}
	}
}
