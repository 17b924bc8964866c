/*
 * Main window for picking and running commands from a list that RosebudClient fills in and
 * executes. On load it builds a client with no profile name, fills the profile submenu and checks
 * a trial cutoff, which is checked again each time the main menu opens. If the client needs a
 * password, the command list is hidden and digit keys caught by an invisible text box build the
 * password. Once the password is complete it is handed to the client and the list appears.
 * Choosing a profile replaces the client, and a failure to build one shows the error and closes
 * the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Zentevo.Rosebud.Client;
using Zentevo.WindowsCE;
using Zentevo.WindowsCE.Forms;

namespace Zentevo.Rosebud.UI
{
	public class MainForm : System.Windows.Forms.Form
	{
		private const String ApplicationName = "Rosebud";
		/// <summary>
		/// Replaced wholesale by SetProfile on each profile change; it stays null only if building
		/// the first client throws, which is why the menu handlers test it.
		/// </summary>
		private RosebudClient _client;
		/// <summary>
		/// Set only by ExitAppliction, so that OnClosing closes without asking the confirmation
		/// question.
		/// </summary>
		private bool _forceExitAppliction = false;
		/// <summary>
		/// Non-null exactly while a password is still being entered; PasswordInputMode reads this.
		/// </summary>
		private PasswordHelper _passwordHelper = null;
		/// <summary>
		/// Set after a named profile is loaded; ProcessKeyUpEvent then ignores the next key release
		/// and clears the flag.
		/// </summary>
		private bool _settingProfile = false;

		private System.Windows.Forms.MainMenu MainMenu;
		private System.Windows.Forms.MenuItem ExitMenuItem;
		private System.Windows.Forms.MenuItem MenuMenuItem;
		private System.Windows.Forms.MenuItem ExecuteMenuItem;
		private System.Windows.Forms.MenuItem AboutMenuItem;
		private System.Windows.Forms.MenuItem Separator1MenuItem;
		private System.Windows.Forms.MenuItem GpsCalculatorMenuItem;
		private System.Windows.Forms.MenuItem CommandInformationMenuItem;
		private System.Windows.Forms.MenuItem SmsLogInformationMenuItem;
		private System.Windows.Forms.MenuItem OpenSmsLogFileMenuItem;
		private System.Windows.Forms.MenuItem HelpMenuItem;
		private System.Windows.Forms.MenuItem HelpContentsMenuItem;
		private System.Windows.Forms.MenuItem ProfileInformationMenuItem;
		private System.Windows.Forms.MenuItem ProfileMenuItem;
		private System.Windows.Forms.MenuItem Separator2MenuItem;

		private System.Windows.Forms.MenuItem EmptyProfileMenuItem;
		private System.Windows.Forms.ListView CommandsListView;
		private System.Windows.Forms.ColumnHeader ColumnHeaderCmdName;
		private System.Windows.Forms.ColumnHeader ColumnHeaderCmd;
		private System.Windows.Forms.ColumnHeader ColumnHeaderDescription;
		/// <summary>
		/// Zero width and read-only, so it cannot be seen, yet it takes the focus and raises the
		/// KeyUp events for password digits while the command list is hidden.
		/// </summary>
		private System.Windows.Forms.TextBox FocusWorkaroundTextBox;
		private System.Windows.Forms.Label PasswordLabel;
		private System.Windows.Forms.Label UsageLabel;

		public MainForm()
		{
			//
			// Erforderlich für die Unterstützung des Windows Forms-Designers
			//
			InitializeComponent();
			Zentevo.WindowsMobile.Cryptography.LicenseCe.Initialize("Rosebud1x", this);
			FocusWorkaroundTextBox.KeyUp += FocusWorkaroundTextBox_KeyUp;
		}

		private bool PasswordInputMode
		{
			get
			{
				return _passwordHelper != null;
			}
		}

		public static void Main()
		{
			System.Windows.Forms.Application.Run(new MainForm());
		}

		protected override void OnActivated(EventArgs e)
		{
			base.OnActivated(e);
			SetFocusToInputControl();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// Must run before FillProfilesMenu, which does nothing while _client is null.
			SetProfile(null);

			FillProfilesMenu();

			System.Windows.Forms.MessageBox.Show("Testversion.", ApplicationName,
				MessageBoxButtons.OK,
				MessageBoxIcon.Information,
				MessageBoxDefaultButton.Button1);

			CheckTrialExpired();
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			if (!_forceExitAppliction)
			{
				// With no client there is nothing to confirm, so the form closes at once.
				if (_client != null ? _client.AskBeforeClose : false)
				{
					System.Windows.Forms.DialogResult r = System.Windows.Forms.MessageBox.Show(String.Format("{0} wirklich beenden?", ApplicationName), ApplicationName,
						MessageBoxButtons.YesNo,
						MessageBoxIcon.Question,
						MessageBoxDefaultButton.Button2);

					// Only an explicit No cancels the close; Button2 makes No the default button.
					if (r == System.Windows.Forms.DialogResult.No) e.Cancel = true;
				}
			}

			base.OnClosing(e);
		}

		/// <summary>
		/// Compares the device clock with a fixed cutoff and, once it is reached, shows a notice
		/// and posts the close. Runs at load and on every opening of the main menu.
		/// </summary>
		private void CheckTrialExpired()
		{
			if (DateTime.Now >= new DateTime(2012, 3, 16))
			{
				System.Windows.Forms.MessageBox.Show(string.Format("Diese Testversion von {0} ist abgelaufen.", ApplicationName));
				ExitAppliction();
			}
		}

		/// <summary>
		/// Passed to RosebudClient as its parameter callback. With no parameters it returns true at
		/// once; otherwise it returns true only if the input dialog ends with OK.
		/// </summary>
		private bool InputParameterValues()
		{
			if (_client.ParameterList.Length > 0)
			{
				InputParameterForm ipForm = new InputParameterForm(_client.ParameterList);
				return (Dialog.Show(this, ipForm) == System.Windows.Forms.DialogResult.OK);
			}
			else return true;
		}

		private void ExitAppliction()
		{
			// Must be set before the posted Close runs, so that OnClosing skips the question.
			_forceExitAppliction = true;
			// Posted, so that a close during OnLoad runs once loading is done.
			BeginInvoke(new MethodInvoker(Close));
		}

		private void SetProfile(string profile)
		{
			try
			{
				// If this constructor throws, _client keeps its previous value; if a later step
				// throws, the new client is already in place. Either way the error is shown and
				// the form closes.
				_client = new RosebudClient(this,
					new RosebudClient.InputParameterValuesDelegate(InputParameterValues),
					this.CommandsListView, profile);

				EnablePasswordControls(_client.PasswordNeeded);

				// Only menu choices pass a name; the startup load passes null and leaves the flag
				// off.
				if (profile != null) _settingProfile = true;
			}
			catch (Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(ex.Message, ApplicationName,
					MessageBoxButtons.OK,
					MessageBoxIcon.Error,
					MessageBoxDefaultButton.Button1);
				ExitAppliction();
			}
		}

		/// <summary>
		/// Switches between two views. With true, the labels show, and the list, Execute and both
		/// info items are turned off; false reverses this. Each call with true makes a fresh
		/// helper, which drops any digits typed so far.
		/// </summary>
		private void EnablePasswordControls(bool enable)
		{
			if (enable)
			{
				_passwordHelper = new PasswordHelper(_client.PasswordLength);
				UsageLabel.Text = String.Format("Geben Sie das {0}-stellige Passwort mit den Nummern-Tasten Ihres Smartphones ein.", _client.PasswordLength);
				PasswordLabel.Text = PasswordHelper.Empty;
			}
			else
			{
				_passwordHelper = null;
				// Placeholder text only; the label is hidden in this branch.
				PasswordLabel.Text = "??????????";
			}

			PasswordLabel.Visible = enable;
			UsageLabel.Visible = enable;

			CommandsListView.Visible = !enable;

			ExecuteMenuItem.Enabled = !enable;
			CommandInformationMenuItem.Enabled = !enable;
			ProfileInformationMenuItem.Enabled = !enable;

			SetFocusToInputControl();
		}

		/// <summary>
		/// Called in pairs around blocking client calls, so the menus and the list cannot be used
		/// in the meantime; Refresh redraws the list after its enabled state changes.
		/// </summary>
		private void EnableControls(bool enable)
		{
			ExitMenuItem.Enabled = enable;
			MenuMenuItem.Enabled = enable;
			CommandsListView.Enabled = enable;
			if (CommandsListView.Enabled) CommandsListView.Focus();
			CommandsListView.Refresh();
		}

		private void ProcessKeyUpEvent(KeyEventArgs e)
		{
			if (_settingProfile)
			{
				_settingProfile = false;
				return;
			}

			// Outside password mode, key releases do nothing.
			if (!PasswordInputMode) return;

			switch (e.KeyCode)
			{
				case Keys.D0:
					_passwordHelper.AddNumber(PasswordLabel, 0);
					break;
				case Keys.D1:
					_passwordHelper.AddNumber(PasswordLabel, 1);
					break;
				case Keys.D2:
					_passwordHelper.AddNumber(PasswordLabel, 2);
					break;
				case Keys.D3:
					_passwordHelper.AddNumber(PasswordLabel, 3);
					break;
				case Keys.D4:
					_passwordHelper.AddNumber(PasswordLabel, 4);
					break;
				case Keys.D5:
					_passwordHelper.AddNumber(PasswordLabel, 5);
					break;
				case Keys.D6:
					_passwordHelper.AddNumber(PasswordLabel, 6);
					break;
				case Keys.D7:
					_passwordHelper.AddNumber(PasswordLabel, 7);
					break;
				case Keys.D8:
					_passwordHelper.AddNumber(PasswordLabel, 8);
					break;
				case Keys.D9:
					_passwordHelper.AddNumber(PasswordLabel, 9);
					break;
				case Keys.Escape:
					_passwordHelper.Back(PasswordLabel);
					break;
			}

			// Runs after any key, including keys not handled above. When the helper reports
			// Finished, the password goes to the client and EnablePasswordControls(false) nulls
			// the helper and shows the list, so later keys return at the mode check.
			if (_passwordHelper.Finished)
			{
				_client.Password = _passwordHelper.Password;
				EnablePasswordControls(false);
			}
		}

		private void FocusWorkaroundTextBox_KeyUp(object sender, KeyEventArgs e)
		{
			// Fokus-Workaround

			ProcessKeyUpEvent(e);
		}

		/// <summary>
		/// Execute and Command-Info start disabled and the list starts hidden;
		/// EnablePasswordControls sets their real state once a client exists.
		/// </summary>
		private void InitializeComponent()
		{
			MainMenu = new MainMenu();
			ExitMenuItem = new MenuItem();
			MenuMenuItem = new MenuItem();
			ExecuteMenuItem = new MenuItem();
			CommandInformationMenuItem = new MenuItem();
			GpsCalculatorMenuItem = new MenuItem();
			SmsLogInformationMenuItem = new MenuItem();
			OpenSmsLogFileMenuItem = new MenuItem();
			Separator2MenuItem = new MenuItem();
			ProfileInformationMenuItem = new MenuItem();
			ProfileMenuItem = new MenuItem();
			EmptyProfileMenuItem = new MenuItem();
			Separator1MenuItem = new MenuItem();
			HelpMenuItem = new MenuItem();
			HelpContentsMenuItem = new MenuItem();
			AboutMenuItem = new MenuItem();
			PasswordLabel = new Label();
			UsageLabel = new Label();
			CommandsListView = new ListView();
			ColumnHeaderCmdName = new ColumnHeader();
			ColumnHeaderCmd = new ColumnHeader();
			ColumnHeaderDescription = new ColumnHeader();
			FocusWorkaroundTextBox = new TextBox();
			//
			// MainMenu
			//
			MainMenu.MenuItems.Add(ExitMenuItem);
			MainMenu.MenuItems.Add(MenuMenuItem);
			//
			// ExitMenuItem
			//
			ExitMenuItem.Text = "Beenden";
			ExitMenuItem.Click += ExitMenuItem_Click;
			//
			// MenuMenuItem
			//
			MenuMenuItem.MenuItems.Add(ExecuteMenuItem);
			MenuMenuItem.MenuItems.Add(CommandInformationMenuItem);
			MenuMenuItem.MenuItems.Add(GpsCalculatorMenuItem);
			MenuMenuItem.MenuItems.Add(SmsLogInformationMenuItem);
			MenuMenuItem.MenuItems.Add(OpenSmsLogFileMenuItem);
			MenuMenuItem.MenuItems.Add(Separator2MenuItem);
			MenuMenuItem.MenuItems.Add(ProfileInformationMenuItem);
			MenuMenuItem.MenuItems.Add(ProfileMenuItem);
			MenuMenuItem.MenuItems.Add(Separator1MenuItem);
			MenuMenuItem.MenuItems.Add(HelpMenuItem);
			MenuMenuItem.Text = "Menü";
			MenuMenuItem.Popup += MenuMenuItem_Popup;
			//
			// ExecuteMenuItem
			//
			ExecuteMenuItem.Enabled = false;
			ExecuteMenuItem.Text = "Ausführen";
			ExecuteMenuItem.Click += ExecuteMenuItem_Click;
			//
			// CommandInformationMenuItem
			//
			CommandInformationMenuItem.Enabled = false;
			CommandInformationMenuItem.Text = "Befehl-Info";
			CommandInformationMenuItem.Click += CommandInformationMenuItem_Click;
			//
			// GpsCalculatorMenuItem
			//
			GpsCalculatorMenuItem.Text = "GPS-Rechner";
			GpsCalculatorMenuItem.Click += GpsCalculatorMenuItem_Click;
			//
			// SmsLogInformationMenuItem
			//
			SmsLogInformationMenuItem.Text = "SMSLog-Info";
			SmsLogInformationMenuItem.Click += SmsLogInformationMenuItem_Click;
			//
			// OpenSmsLogFileMenuItem
			//
			OpenSmsLogFileMenuItem.Text = "SMSLog";
			OpenSmsLogFileMenuItem.Click += OpenSmsLogFileMenuItem_Click;
			//
			// Separator2MenuItem
			//
			Separator2MenuItem.Text = "-";
			//
			// ProfileInformationMenuItem
			//
			ProfileInformationMenuItem.Text = "Profil-Info";
			ProfileInformationMenuItem.Click += ProfileInformationMenuItem_Click;
			//
			// ProfileMenuItem
			//
			ProfileMenuItem.MenuItems.Add(EmptyProfileMenuItem);
			ProfileMenuItem.Text = "Profil";
			//
			// EmptyProfileMenuItem
			//
			EmptyProfileMenuItem.Enabled = false;
			EmptyProfileMenuItem.Text = "Empty";
			//
			// Separator1MenuItem
			//
			Separator1MenuItem.Text = "-";
			//
			// HelpMenuItem
			//
			HelpMenuItem.MenuItems.Add(HelpContentsMenuItem);
			HelpMenuItem.MenuItems.Add(AboutMenuItem);
			HelpMenuItem.Text = "Hilfe";
			//
			// HelpContentsMenuItem
			//
			HelpContentsMenuItem.Text = "Inhalt";
			HelpContentsMenuItem.Click += HelpContentsMenuItem_Click;
			//
			// AboutMenuItem
			//
			AboutMenuItem.Text = "Über";
			AboutMenuItem.Click += AboutMenuItem_Click;
			//
			// PasswordLabel
			//
			PasswordLabel.Location = new Point(0, 16);
			PasswordLabel.Size = new Size(176, 22);
			PasswordLabel.Text = "-";
			PasswordLabel.TextAlign = ContentAlignment.TopCenter;
			//
			// UsageLabel
			//
			UsageLabel.Location = new Point(0, 72);
			UsageLabel.Size = new Size(176, 96);
			UsageLabel.Text = "Geben Sie das Passwort mit den Nummern-Tasten Ihres Smartphones ein.";
			UsageLabel.TextAlign = ContentAlignment.TopCenter;
			//
			// CommandsListView
			//
			CommandsListView.Columns.Add(ColumnHeaderCmdName);
			CommandsListView.Columns.Add(ColumnHeaderCmd);
			CommandsListView.Columns.Add(ColumnHeaderDescription);
			CommandsListView.FullRowSelect = true;
			CommandsListView.HeaderStyle = ColumnHeaderStyle.None;
			CommandsListView.Size = new Size(176, 176);
			CommandsListView.View = View.Details;
			CommandsListView.Visible = false;
			//
			// ColumnHeaderCmdName
			//
			ColumnHeaderCmdName.Text = "Name";
			ColumnHeaderCmdName.Width = 99;
			//
			// ColumnHeaderCmd
			//
			ColumnHeaderCmd.Text = "Cmd";
			ColumnHeaderCmd.Width = 0;
			//
			// ColumnHeaderDescription
			//
			ColumnHeaderDescription.Text = "Beschreibung";
			ColumnHeaderDescription.Width = 0;
			//
			// FocusWorkaroundTextBox
			//
			FocusWorkaroundTextBox.Location = new Point(0, 152);
			FocusWorkaroundTextBox.ReadOnly = true;
			FocusWorkaroundTextBox.Size = new Size(0, 25);
			FocusWorkaroundTextBox.Text = string.Empty;
			//
			// Controls
			//
			Controls.Add(FocusWorkaroundTextBox);
			Controls.Add(PasswordLabel);
			Controls.Add(UsageLabel);
			Controls.Add(CommandsListView);
			Menu = MainMenu;
			Text = ApplicationName;
		}

		/// <summary>
		/// Replaces the disabled "Empty" placeholder with one item per profile from the client and
		/// checks the current one. Runs only at load; later profile changes just move the check
		/// mark in MenuMenuItem_Popup.
		/// </summary>
		private void FillProfilesMenu()
		{
			if (_client == null) return;

			// Alle Menüpunkte unterhalb von "ProfileMenuItem" entfernen
			ProfileMenuItem.MenuItems.Clear();

			MenuItem mi;

			foreach (string profile in _client.AllProfiles)
			{
				mi = new MenuItem();
				mi.Text = profile;
				mi.Checked = profile == _client.CurrentProfile;
				mi.Click += ChangeProfile;
				ProfileMenuItem.MenuItems.Add(mi);
			}
		}

		private void ChangeProfile(object sender, System.EventArgs e)
		{
			// The item text is used as the profile name, so menu text and profile names must match
			// exactly.
			SetProfile(((MenuItem)sender).Text);
		}

		#region Menü-Events

		private void ExitMenuItem_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// The list gets focus when it is shown; otherwise the hidden text box takes it so that
		/// password keys still arrive.
		/// </summary>
		private void SetFocusToInputControl()
		{
			if (CommandsListView.Visible) CommandsListView.Focus();
			else FocusWorkaroundTextBox.Focus();
		}

		private void MenuMenuItem_Popup(object sender, EventArgs e)
		{
			CheckTrialExpired();

			// With no client, string.Empty is compared, so no named profile is checked.
			string currProfile = _client != null ? _client.CurrentProfile : string.Empty;

			foreach (MenuItem mi in ProfileMenuItem.MenuItems)
				mi.Checked = currProfile == mi.Text;

			// SMS log info is offered only when the client reports the log as enabled.
			SmsLogInformationMenuItem.Enabled = _client != null ? _client.IsSmsLogEnabled : false;
		}

		private void ExecuteMenuItem_Click(object sender, System.EventArgs e)
		{
			if (_client == null) return;

			// Bedienelemente deaktivieren
			EnableControls(false);

			// Runs synchronously on the UI thread, with the controls disabled around it.
			_client.ExecuteCommand();

			// Bedienelemente reaktivieren
			EnableControls(true);
		}

		private void CommandInformationMenuItem_Click(object sender, EventArgs e)
		{
			if (_client == null) return;

			string text;

			// Shows the description and the native command text, separated by a blank line.
			if (!_client.IsSelectedCommand)
				text = "Ausgewählter Eintrag ist kein Befehl.";
			else
				text = _client.SelectedCommandDescription + "\n\n" + _client.SelectedCommandNative;

			System.Windows.Forms.MessageBox.Show(text, ApplicationName,
				MessageBoxButtons.OK,
				MessageBoxIcon.Information,
				MessageBoxDefaultButton.Button1);
		}

		private void GpsCalculatorMenuItem_Click(object sender, EventArgs e)
		{
			Dialog.Show(this, new GpsCalculatorForm());
		}

		private void SmsLogInformationMenuItem_Click(object sender, EventArgs e)
		{
			if (_client == null) return;

			EnableControls(false);

			MessageBox.Show(_client.GetSmsLogInformation(), "SMSLog");

			// Bedienelemente reaktivieren
			EnableControls(true);
		}

		private void OpenSmsLogFileMenuItem_Click(object sender, EventArgs e)
		{
			if (_client == null) return;

			_client.ViewSmsLogFile();
		}

		private void ProfileInformationMenuItem_Click(object sender, EventArgs e)
		{
			if (_client != null) Dialog.Show(this, new ProfileInfoForm(_client));
		}

		private void HelpContentsMenuItem_Click(object sender, EventArgs e)
		{
			new Help("Rosebud.htm", "Rosebud.lnk").Open();
		}

		private void AboutMenuItem_Click(object sender, System.EventArgs e)
		{
			// Mixes fixed text with a library version read at run time.
			string about =
				"Rosebud 1.2-RC1-Trial" +
				"\n\n    Copyright 2005-2011" +
				"\n    Max Beispiel" +
				"\n\nhttp://www.vendor.example" +
				"\nmailto:info@vendor.example" +
				"\n\n    zentevo4cfdll 1.0.7.76" +
				"\n    ZentevoSmpTools " + new LibraryInfo().ProductVersion;

			MessageBox.Show(about, "Über Rosebud");
		}

		#endregion
	}
}
