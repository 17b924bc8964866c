// Stand-in for the maker's device toolkit (ZentevoSmpTools), which can't be had: help and
// library information on the desktop.
using System;
using System.IO;
using Zentevo.WindowsCE;

namespace Zentevo
{
	/// <summary>
	/// Opens a help page from the program's folder with the desktop's opener.
	/// </summary>
	public class Help
	{
		private readonly string _htmlFile;

		/// <param name="linkFile">The Windows Mobile help index shortcut; no use on the desktop.</param>
		public Help(string htmlFile, string linkFile)
		{
			_htmlFile = htmlFile;
		}

		public void Open()
		{
			Shell.OpenFileItem(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, _htmlFile));
		}
	}

	public class LibraryInfo
	{
		/// <summary>
		/// The version of this toolkit assembly.
		/// </summary>
		public string ProductVersion
		{
			get { return typeof(LibraryInfo).Assembly.GetName().Version.ToString(); }
		}
	}
}
