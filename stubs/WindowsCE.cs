// Stand-in for the maker's device toolkit (ZentevoSmpTools), which can't be had: platform,
// shell and process calls, done through System.Diagnostics on the desktop.
using System;
using System.Diagnostics;

namespace Zentevo.WindowsCE
{
	public enum PlatformType
	{
		PocketPC,
		Smartphone
	}

	public class Core
	{
		public static PlatformType Platform
		{
			get { return PlatformType.Smartphone; }
		}
	}

	public class Shell
	{
		/// <summary>
		/// Starts the program file with the arguments.
		/// </summary>
		public static void OpenApplication(string file, string arguments)
		{
			ProcessStartInfo info = new ProcessStartInfo(file, arguments);
			info.UseShellExecute = false;
			System.Diagnostics.Process.Start(info);
		}

		/// <summary>
		/// Opens a document with the desktop's opener: starts xdg-open with the file as its one
		/// argument, without shell execute.
		/// </summary>
		public static void OpenFileItem(string file)
		{
			OpenApplication("xdg-open", "\"" + file + "\"");
		}
	}

	public class Process
	{
		public static void Create(string file, string arguments)
		{
			Shell.OpenApplication(file, arguments);
		}

		/// <summary>
		/// Shaped like CreateProcess; the arguments after the command line are unused.
		/// </summary>
		public static void Create(string file, string arguments, IntPtr processAttributes, IntPtr threadAttributes,
			int inheritHandles, int creationFlags, IntPtr environment, IntPtr currentDirectory, IntPtr startupInfo)
		{
			Shell.OpenApplication(file, arguments);
		}
	}
}
