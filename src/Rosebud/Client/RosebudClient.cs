namespace Zentevo.Rosebud.Client
{
	using System;
	using System.IO;
	using System.Windows.Forms;
	using System.Xml;
	using Zentevo.IO;
	using Zentevo.Text;
	using Zentevo.WindowsCE;
	using Zentevo.WindowsCE.Forms;
	using Zentevo.WindowsCE.IO;
	using Zentevo.WindowsCE.Telephony;
	using Zentevo.WindowsCE.Win32;
	using Process=Zentevo.WindowsCE.Process;

	/// <summary>
	/// Application client.
	/// </summary>
	public class RosebudClient
	{
		private const string SmsLogHeader = "Time\tProfile\tSMSMode\tCmdNative\tCmdName";
		private readonly InputParameterValuesDelegate _inputParameterValuesMethod;
		private readonly ListView _commandListView;
		private readonly Form _form;
		private CommandParameter[] _parameterList;

		//	Registry
		private string _smsLogFile;
		private string _smsLogFileViewer;
		private string _currentProfile;
		private string[] _allProfiles;
		private string _configurationDirectory;
		private string _configurationFile;
		private string _configurationName;
		private string _deviceNumber;
		private int _deviceNumberType;
		private string _password;
		private bool _passwordNeeded;
		private int _passwordLength;
		private bool _indent;
		private bool _askBeforeClose;

		/// <summary>
		/// Initializes a new instance of the <see cref="RosebudClient"/> class.
		/// </summary>
		/// <param name="form">The form.</param>
		/// <param name="inputParameterValuesMethod">The input parameter values method.</param>
		/// <param name="commandListControl">The list view.</param>
		/// <param name="profile">The profile.</param>
		public RosebudClient(Form form,
			InputParameterValuesDelegate inputParameterValuesMethod,
			object commandListControl,
			string profile)
		{
			_password = string.Empty;
			// Machine settings load first and user settings second, so user values override them;
			// a profile passed in is kept, else the registry's current profile is taken.
			Init(RegistryMode.LocalMachine, profile);
			Init(RegistryMode.CurrentUser, profile);
			_inputParameterValuesMethod = inputParameterValuesMethod;
			_form = form;
			_commandListView = (ListView)commandListControl;
			// Throws if the configuration file is missing or malformed, so construction fails
			// instead of leaving an empty list.
			Deserialize();
		}

		/// <summary>
		/// Gets or sets the password.
		/// </summary>
		/// <value>The password.</value>
		public string Password
		{
			get { return _password; }
			set { _password = value; }
		}

		/// <summary>
		/// Gets a value indicating whether [password needed].
		/// </summary>
		/// <value><c>true</c> if [password needed]; otherwise, <c>false</c>.</value>
		public bool PasswordNeeded
		{
			get { return _passwordNeeded; }
		}

		/// <summary>
		/// Gets the length of the password.
		/// </summary>
		/// <value>The length of the password.</value>
		public int PasswordLength
		{
			get { return _passwordLength; }
		}

		/// <summary>
		/// Gets the device number.
		/// </summary>
		/// <value>The device number.</value>
		public string DeviceNumber
		{
			get { return _deviceNumber; }
		}

		/// <summary>
		/// Gets the type of the device number.
		/// </summary>
		/// <value>The type of the device number.</value>
		public int DeviceNumberType
		{
			get { return _deviceNumberType; }
		}

		/// <summary>
		/// Gets the current profile.
		/// </summary>
		/// <value>The current profile.</value>
		public string CurrentProfile
		{
			get { return _currentProfile; }
		}

		/// <summary>
		/// Gets all profiles.
		/// </summary>
		/// <value>All profiles.</value>
		public string[] AllProfiles
		{
			get { return _allProfiles; }
		}

		/// <summary>
		/// Gets the name of the configuration.
		/// </summary>
		/// <value>The name of the configuration.</value>
		public string ConfigurationName
		{
			get { return _configurationName; }
		}

		/// <summary>
		/// Gets a value indicating whether [ask before close].
		/// </summary>
		/// <value><c>true</c> if [ask before close]; otherwise, <c>false</c>.</value>
		public bool AskBeforeClose
		{
			get { return _askBeforeClose; }
		}

		/// <summary>
		/// Gets the name of the selected command.
		/// </summary>
		/// <value>The name of the selected command.</value>
		public string SelectedCommandName
		{
			get
			{
				// Needs a selection; with nothing selected SelectedIndices[0] throws.
				ListViewItem item = _commandListView.Items[_commandListView.SelectedIndices[0]];
				return item.Text;
			}
		}

		/// <summary>
		/// Gets the selected command native.
		/// </summary>
		/// <value>The selected command native.</value>
		public string SelectedCommandNative
		{
			get
			{
				ListViewItem item = _commandListView.Items[_commandListView.SelectedIndices[0]];
				return item.SubItems[1].Text;
			}
		}

		/// <summary>
		/// Gets the selected command description.
		/// </summary>
		/// <value>The selected command description.</value>
		public string SelectedCommandDescription
		{
			get
			{
				ListViewItem item = _commandListView.Items[_commandListView.SelectedIndices[0]];
				string description = item.SubItems[2].Text;
				return description != string.Empty ? description : SelectedCommandName.Trim();
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance is selected command.
		/// </summary>
		/// <value><c>true</c> if this instance is selected command; otherwise, <c>false</c>.</value>
		public bool IsSelectedCommand
		{
			// Entries whose cmd is "-" are group headings, not commands.
			get { return SelectedCommandNative != "-"; }
		}

		/// <summary>
		/// Gets the parameter list.
		/// </summary>
		/// <value>The parameter list.</value>
		public CommandParameter[] ParameterList
		{
			get { return _parameterList; }
		}

		/// <summary>
		/// Gets a value indicating whether the SMS log is enabled.
		/// </summary>
		/// <value><c>true</c> if a SMS log file is configured; otherwise, <c>false</c>.</value>
		public bool IsSmsLogEnabled
		{
			get { return !StringUtility.IsNullOrEmpty(_smsLogFile); }
		}

		/// <summary>
		/// Executes the command.
		/// </summary>
		public void ExecuteCommand()
		{
			if (!EnsureCommand()) return;
			CommandParser commandParser = new CommandParser(SelectedCommandNative, _password);
			_parameterList = commandParser.Parse();
			// The input callback can cancel after parsing; then nothing is sent and nothing
			// logged.
			if (!_inputParameterValuesMethod()) return;
			string command = commandParser.GetCommand(_parameterList);
			int smsMode = GetSmsMode();

			// Mode 0 only shows the message without sending, yet it is still logged;
			// GetSmsLogInformationPrivate leaves mode 0 out of its counts.
			if (smsMode == 0)
			{
				MessageBox.Show(command + " to (" + (AddressType)_deviceNumberType + ")" + DeviceNumber, SelectedCommandName);
				WriteSmsLogEntry(smsMode);
			}
			else if (smsMode == 1)
			{
				bool writeLog = true;

				try
				{
					// When no log is configured the user must confirm before sending; declining
					// also skips the log entry.
					if (!SmsLogWarning()) writeLog = false;
					else
					{
						WaitCursor.Show();
						Sms.SimpleSend((AddressType)_deviceNumberType, DeviceNumber, command);
						WaitCursor.Hide();
					}
				}
				catch (MissingMethodException)
				{
					writeLog = false;
					WaitCursor.Hide();
					MessageBox.Show("Ihr Gerät unterstützt keine Telefon-Funktionalitäten.",
						"Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
				}

				if (writeLog) WriteSmsLogEntry(smsMode);
			}
			else
			{
				MessageBox.Show(string.Format("Ungültiger SMS-Modus: {0}", smsMode), "Fehler",
					MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
			}
		}

		/// <summary>
		/// Views the SMS log file.
		/// </summary>
		public void ViewSmsLogFile()
		{
			if (!SmsLogWarning()) return;
			// Falls back to the shell association when the viewer is unset or missing; on Pocket
			// PC iexplore.exe from the Windows folder is used.
			bool start = !File.Exists(_smsLogFileViewer)
				|| StringUtility.IsNullOrEmpty(_smsLogFileViewer);

			if (Core.Platform == PlatformType.PocketPC)
			{
				if (start)
				{
					_smsLogFileViewer = Path.Combine(SpecialFolder.GetPath(SpecialFolderType.Windows), "iexplore.exe");
					start = false;
				}
			}

			if (start) Shell.OpenFileItem(_smsLogFile);
			else Process.Create(_smsLogFileViewer, _smsLogFile);
		}

		/// <summary>
		/// Gets the SMS log information.
		/// </summary>
		/// <returns>The log information.</returns>
		public string GetSmsLogInformation()
		{
			try
			{
				WaitCursor.Show();
				return GetSmsLogInformationPrivate();
			}
			finally
			{
				WaitCursor.Hide();
			}
		}

		/// <summary>
		/// Gets the file name of the profile.
		/// </summary>
		/// <returns>The file name.</returns>
		public string GetFileName()
		{
			// A configuration name with a backslash is taken as a full path; otherwise it is
			// relative to the configuration directory.
			if (_configurationFile.IndexOf('\\') >= 0) return _configurationFile;
			return Path.Combine(_configurationDirectory, _configurationFile);
		}

		private static string GetRosebudPersonalFolder()
		{
			try
			{
				string personalFolder = SpecialFolder.GetPath(SpecialFolderType.Personal);
				string rosebudFolder = Path.Combine(personalFolder, "Rosebud");

				if (Directory.Exists(rosebudFolder))
				{
					// Ok, exists!
					return rosebudFolder;
				}

				if (Directory.Exists(personalFolder))
				{
					return personalFolder;
				}

				// Falls back to the root folder when neither the Rosebud subfolder nor the
				// personal folder exists.
				return "\\";
			}
			catch
			{
				return "\\";
			}
		}

		private static string GetDescription(XmlNode command)
		{
			XmlNode node = command.Attributes.GetNamedItem("info");
			return node != null ? node.Value : string.Empty;
		}

		private static int GetSmsMode()
		{
			int smsMode = -1;
			Registry registry = new Registry("ZentevoSoft", "Rosebud");
			registry.Mode = RegistryMode.LocalMachine;
			registry.Section = "Init.Common";
			// The mode is read from the machine key only, defaulting to 1 (send).
			registry.Transfer("SMSMode", ref smsMode, 1);
			return smsMode;
		}

		private void Init(RegistryMode mode, string profile)
		{
			Registry registry = new Registry("ZentevoSoft", "Rosebud");
			registry.Mode = mode;
			_currentProfile = profile != null ? profile : _currentProfile;
			
			registry.Section = "Init.Log";
			registry.Transfer("SMSLog", ref _smsLogFile, string.Empty);
			registry.Transfer("SMSLogViewer", ref _smsLogFileViewer, string.Empty);

			registry.Section = "Init.Common";
			registry.Transfer("CfgPath", ref _configurationDirectory, GetRosebudPersonalFolder());
			registry.Transfer("Indent", ref _indent, true);
			// A profile passed in is kept on both passes; only without one is the stored current
			// profile read.
			if (profile == null) registry.Transfer("CurrentProfile", ref _currentProfile, "Default");
			registry.Transfer("AllProfiles", ref _allProfiles, new string[] {_currentProfile});
			
			registry.Section = "Init.Settings";
			registry.Transfer("AskBeforeClose", ref _askBeforeClose, false);
			
			// The profile section depends on _currentProfile, so it must be set before this point.
			registry.Section = "Profile." + _currentProfile;
			registry.Transfer("ConfigurationFile", ref _configurationFile, "Default.rb");
			registry.Transfer("DeviceNumber", ref _deviceNumber, string.Empty);
			registry.Transfer("DeviceNumberType", ref _deviceNumberType, (int) AddressType.International);
			registry.Transfer("PasswordNeeded", ref _passwordNeeded, true);
			registry.Transfer("PasswordLength", ref _passwordLength, 6);
		}

		private void WriteSmsLogEntry(int smsMode)
		{
			if (!IsSmsLogEnabled) return;
			// The log stores the command built with stars of the password length, so the real
			// password is never written.
			PasswordHelper helper = new PasswordHelper(_password.Length);
			CommandParser parser = new CommandParser(SelectedCommandNative, helper.Stars);
			string smsCommand = parser.GetCommand(_parameterList);

			using (TsvFile file = new TsvFile(_smsLogFile, SmsLogHeader))
			{
				string entry = DateTime.Now.ToString("s") + "\t" +
					_currentProfile + "\t" +
					smsMode + "\t" +
					smsCommand + "\t" +
					SelectedCommandName.TrimStart(' ');

				file.Add(entry);
			}
		}

		private bool SmsLogWarning()
		{
			if (IsSmsLogEnabled) return true;

			DialogResult result = MessageBox.Show("Kein SMSLog vorhanden. Trotzdem fortfahren?",
				"Warnung", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);

			return result == DialogResult.Yes;
		}

		private bool EnsureCommand()
		{
			if (!IsSelectedCommand)
			{
				MessageBox.Show("Ausgwählter Eintrag ist kein Befehl!", "Fehler", MessageBoxButtons.OK,
					MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
				return false;
			}

			return true;
		}

		private string GetSmsLogInformationPrivate()
		{
			if (!IsSmsLogEnabled) return "Log is disabled.";
			using (TsvFile file = new TsvFile(_smsLogFile, SmsLogHeader, true))
			{
				if (!file.Exist) return "Log does not exist";

				DateTime now = DateTime.Now;
				// Start of the previous month; January rolls back to December of the previous
				// year, e.g. 15 Jan 2024 gives 1 Dec 2023.
				DateTime lastMonth = now.Month > 1 ? new DateTime(now.Year, now.Month - 1, 1) : new DateTime(now.Year - 1, 12, 1);

				string[] values;
				int lastMonthCount = 0;
				int currentMonthCount = 0;
				int todayCount = 0;

				while ((values = file.Read()) != null)
				{
					if (values.Length != 5) return "Invalid Log!";
					DateTime time = Convert.ToDateTime(values[0]);
					// Entries before the previous month are skipped; the file is read to the end
					// without relying on sort order.
					if (time < lastMonth) continue;

					int smsMode = Convert.ToInt32(values[2]);
					if (smsMode == 0) continue;
					// Anything in range outside the current month counts as last month; a
					// future-dated entry would count there too.
					if (time.Month != now.Month) lastMonthCount++;
					else currentMonthCount++;
					if (time.Date == now.Date) todayCount++;
				}

				return string.Format("\nLetztes Monat\n  SMS: {0}\n\nAktuelles Monat\n  SMS: {1}\n\nHeute\n  SMS: {2}", lastMonthCount, currentMonthCount, todayCount);
			}
		}

		private void Deserialize()
		{
			string fileName = GetFileName();
			if (!File.Exists(fileName)) throw new Exception(string.Format("Datei \"{0}\" nicht gefunden!", fileName));
			
			XmlDocument doc = new XmlDocument();
			// A null resolver stops the document from loading external DTDs or entities.
			doc.XmlResolver = null;
			doc.Load(fileName);
			XmlElement root = doc.DocumentElement;
			_configurationName = root.Attributes.GetNamedItem("name").Value;
			XmlNodeList nodes = root.ChildNodes;
			_commandListView.Items.Clear();
			bool parent = false;

			foreach (XmlNode node in nodes)
			{
				if (node.Name == "#comment") {}
				else
				{
					// Every child other than a comment must be a command element; text or other
					// nodes reject the whole file.
					if (node.Name.ToUpper() != "COMMAND") throw new Exception("Invalid file format.");
					string name = node.Attributes.GetNamedItem("name").Value;
					string cmd = node.Attributes.GetNamedItem("cmd").Value;
					string description = GetDescription(node);

					if (_indent)
					{
						if (cmd == "-") parent = false;
						// With indenting on, commands following a "-" heading are shifted two
						// spaces; the next heading ends the group.
						if (parent) name = "  " + name;
					}

					_commandListView.Items.Add(new ListViewItem(new string[] {name, cmd, description}));
					
					if (_indent && cmd == "-") parent = true;
				}
			}

			// Set left and top position
			_commandListView.Left = -1;
			_commandListView.Top = -1;

			// Set width and height
			_commandListView.Width = _form.Width + 2;
			_commandListView.Height = _form.Height + 2;
			_commandListView.Columns[0].Width = _form.Width - 2;
			
			// Adjust width if scroll bar needed
			_commandListView.Columns[0].Width = _commandListView.Items.Count <= 10 ? _form.Width - 2 : _form.Width - 6;
			_commandListView.Visible = true;
			_commandListView.Focus();
			// Fails with an exception when the file contains no commands.
			_commandListView.Items[0].Focused = true;
			_commandListView.Items[0].Selected = true;
		}

		/// <summary>
		/// Represents a method for inputing parameter values.
		/// </summary>
		public delegate bool InputParameterValuesDelegate();
	}
}
