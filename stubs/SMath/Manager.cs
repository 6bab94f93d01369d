// Stand-in for the SMath Studio host (no registry serves it): the plug-in API types of SMath.Manager
// and SMath.Math that the plug-in uses, with only the members it calls.
using System;
using SMath.Control;

namespace SMath.Manager
{
	public class SessionProfile
	{
		public char DecimalSymbol { get; set; }
	}

	public class AssemblyInfo
	{
		public AssemblyInfo(string name, Version version, Guid guid)
		{
			Name = name;
			Version = version;
			Guid = guid;
		}

		public string Name { get; }
		public Version Version { get; }
		public Guid Guid { get; }
	}

	public class DragAndDropFileType
	{
	}

	public class MenuContext
	{
	}

	/// <summary>
	/// A plug-in that adds regions to the worksheet. The worksheet creates it, calls Initialize,
	/// builds its menu from GetMenuItems and calls Dispose when it closes.
	/// </summary>
	public interface IPluginCustomRegion : IDisposable
	{
		MenuButton[] GetMenuItems(SessionProfile sessionProfile);
		RegionBase CreateNew(SessionProfile sessionProfile);
		MenuButton[] GetContextMenuItems(MenuContext context);
		string TagName { get; }
		DragAndDropFileType[] DragAndDropFileTypes { get; }
		string[] SupportedClipboardFormats { get; }
		void Initialize();
		AssemblyInfo[] Dependences { get; }
	}
}

namespace SMath.Math
{
	public class Store
	{
	}
}
