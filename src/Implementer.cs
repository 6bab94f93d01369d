/*
 * Plugs a numeric up-down region into the SMath Studio host. It offers a "Controls" menu group
 * whose single button inserts a new region, creates the same region type on request, and reports
 * one host dependency. Initialize fills the dependency and drag-and-drop arrays, so Dependences
 * and DragAndDropFileTypes return null until it has run.
 */
using System;
using SMath.Control;
using SMath.Manager;

namespace NumericUpDownRegion
{
	public class Implementer : IPluginCustomRegion
	{
		private AssemblyInfo[] dependences;
		private DragAndDropFileType[] dragAndDropFileTypes;

		public MenuButton[] GetMenuItems(SessionProfile sessionProfile)
		{
			var superNumericUpDownMenuGroup = new MenuButton("Controls");

			// AutoClose with AddRegion as the click handler: the new region is handed back through
			// args.CurrentRegion instead of being returned.
			var numericUpDownMenuButton = new MenuButton("Numeric up-down", AddRegion);
			numericUpDownMenuButton.Behavior = MenuButtonBehavior.AutoClose;
			numericUpDownMenuButton.Icon = Resources.menu;
			superNumericUpDownMenuGroup.AppendChild(numericUpDownMenuButton);

			return new [] { superNumericUpDownMenuGroup };
		}

		public RegionBase CreateNew(SessionProfile sessionProfile)
		{
			return new NumericUpDownRegion(sessionProfile);
		}

		public MenuButton[] GetContextMenuItems(MenuContext context)
		{
			return new MenuButton[0];
		}

		public string TagName
		{
			get { return "numericupdown"; }
		}

		public DragAndDropFileType[] DragAndDropFileTypes
		{
			get { return dragAndDropFileTypes; }
		}

		public string[] SupportedClipboardFormats
		{
			get { return new string[0]; }
		}

		public void Initialize()
		{
			// The single dependency is the host application, with a minimum version of 0.98.
			dependences = new[] { new AssemblyInfo("SMath Studio", new Version(0, 98), new Guid("a37cba83-b69c-4c71-9992-55ff666763bd")) };
			dragAndDropFileTypes = new DragAndDropFileType[0];
		}

		public AssemblyInfo[] Dependences
		{
			get { return dependences; }
		}

		public void Dispose()
		{
		}

		private void AddRegion(MenuButtonArgs args)
		{
			args.CurrentRegion = new NumericUpDownRegion(args.SessionProfile);
		}
	}
}
