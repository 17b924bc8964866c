// Stand-in for the maker's device toolkit (ZentevoSmpTools), which can't be had: read-only
// settings from the registry through Microsoft.Win32.Registry (Mono keeps it in files).
using Microsoft.Win32;

namespace Zentevo.WindowsCE.Win32
{
	public enum RegistryMode
	{
		LocalMachine,
		CurrentUser,
		Device = LocalMachine,
		User = CurrentUser
	}

	/// <summary>
	/// Reads values of the key Software\manufacturer\application\Section. A value the key lacks
	/// leaves a string or string[] that already holds one unchanged; anything else takes the
	/// default.
	/// </summary>
	public class Registry
	{
		private readonly string _manufacturer;
		private readonly string _application;
		private RegistryMode _mode;
		private string _section;

		public Registry(string manufacturer, string application)
		{
			_manufacturer = manufacturer;
			_application = application;
		}

		public RegistryMode Mode
		{
			get { return _mode; }
			set { _mode = value; }
		}

		public string Section
		{
			get { return _section; }
			set { _section = value; }
		}

		public void Transfer(string name, ref string value, string defaultValue)
		{
			object stored = Read(name);
			if (stored is string) value = (string)stored;
			else if (value == null) value = defaultValue;
		}

		public void Transfer(string name, ref string[] value, string[] defaultValue)
		{
			object stored = Read(name);
			if (stored is string[]) value = (string[])stored;
			else if (value == null) value = defaultValue;
		}

		public void Transfer(string name, ref int value, int defaultValue)
		{
			object stored = Read(name);
			value = stored is int ? (int)stored : defaultValue;
		}

		public void Transfer(string name, ref bool value, bool defaultValue)
		{
			object stored = Read(name);
			value = stored is int ? (int)stored != 0 : defaultValue;
		}

		private object Read(string name)
		{
			RegistryKey root = _mode == RegistryMode.CurrentUser
				? Microsoft.Win32.Registry.CurrentUser
				: Microsoft.Win32.Registry.LocalMachine;
			string path = string.Format(@"Software\{0}\{1}\{2}", _manufacturer, _application, _section);

			using (RegistryKey key = root.OpenSubKey(path))
				return key != null ? key.GetValue(name) : null;
		}
	}
}
