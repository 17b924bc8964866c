/*
 * Drives the program's jobs as the main form does: building the client from the profile's
 * configuration, entering the password, sending a command, converting GPS coordinates, handing a
 * place to the map programs, reading the SMS log, and showing and switching profiles. Private
 * fields and handlers are reached through TestEnvironment's reflection helpers, and keys are fed
 * in as KeyUp events. Program starts are observed through scripts that record their arguments.
 * Each test gets a fresh TestEnvironment, whose registry keys and folder Dispose removes.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;
using Zentevo.Navigation.TomTom;
using Zentevo.Rosebud.Client;
using Zentevo.Rosebud.UI;
using static Zentevo.Rosebud.Tests.TestEnvironment;

namespace Zentevo.Rosebud.Tests
{
	/// <summary>
	/// One test a job, through the classes that MainForm builds and its menu opens.
	/// </summary>
	public class JobTests : IDisposable
	{
		private readonly TestEnvironment _env = new TestEnvironment();

		public void Dispose()
		{
			_env.Dispose();
		}

		[Fact]
		public void StartLoadsTheProfilesConfigurationOrFailsWithoutIt()
		{
			RosebudClient client = _env.Client();
			ListView listView = ListOf(client);

			// The configuration name and the command list come from the shipped Default.rb.
			// Headings stand flush, their commands are indented by two spaces, and the first row
			// starts selected.
			Assert.Equal("Standardgerät", client.ConfigurationName);
			string[] names = new string[listView.Items.Count];
			for (int i = 0; i < names.Length; i++) names[i] = listView.Items[i].Text;
			Assert.Equal(new[] { "Abfragen", "  Status", "  Position", "Einstellen", "  Intervall", "  Modus" }, names);
			Assert.Equal(0, listView.SelectedIndices[0]);

			// Without the configuration file, the constructor itself throws.
			File.Delete(_env.Path("Default.rb"));
			Exception ex = Assert.Throws<Exception>(() => _env.Client());
			Assert.Contains("nicht gefunden", ex.Message);
		}

		[Fact]
		public void PasswordEntryFillsTheStarsAndHandsThePasswordToTheClient()
		{
			// With PasswordLength 4, the fourth digit that is kept completes the entry.
			_env.Set("Profile.Default", "PasswordLength", 4);
			MainForm form = new MainForm();
			// The profile switch swallows the release of the key that chose it.
			Call(form, "ChangeProfile", new MenuItem("Default"), EventArgs.Empty);
			TextBox keys = Field<TextBox>(form, "FocusWorkaroundTextBox");
			Label stars = Field<Label>(form, "PasswordLabel");
			// A dash stands for an empty entry.
			Assert.Equal("-", stars.Text);

			// The Enter release is swallowed, so only 1 and 2 count.
			KeyUp(keys, Keys.Enter, Keys.D1, Keys.D2);
			Assert.Equal("**", stars.Text);
			// Escape takes back the last digit, leaving 1.
			KeyUp(keys, Keys.Escape);
			Assert.Equal("*", stars.Text);
			KeyUp(keys, Keys.D3, Keys.D4);
			Assert.Equal("***", stars.Text);
			// Three digits do not complete the entry, so Execute stays off.
			Assert.False(Field<MenuItem>(form, "ExecuteMenuItem").Enabled);

			KeyUp(keys, Keys.D5);
			// The fourth digit completes 1, 3, 4, 5, and the client receives them as its password.
			Assert.Equal("1345", Field<RosebudClient>(form, "_client").Password);
			Assert.True(Field<MenuItem>(form, "ExecuteMenuItem").Enabled);
		}

		[Fact]
		public void ExecuteCommandSendsTheFilledCommandAndLogsItWithoutThePassword()
		{
			_env.Set("Init.Log", "SMSLog", _env.Path("sms.log"));
			_env.Set("Profile.Default", "DeviceNumber", "+4366412345");
			// The lambda captures client, which must be definitely assigned first. The lambda runs
			// only inside ExecuteCommand, after the real assignment.
			RosebudClient client = null;
			client = _env.Client(null, () =>
			{
				// The delegate plays the user's part: it types 15 into the parameter form and
				// applies it.
				InputParameterForm input = new InputParameterForm(client.ParameterList);
				Field<Panel>(input, "MainPanel").Controls[1].Text = "15";
				Click(input, "ApplyMenuItem_Click");
				return input.DialogResult == DialogResult.OK;
			});
			client.Password = "123456";
			// Row 4 is the Intervall command.
			Select(client, 4);

			StringWriter output = new StringWriter();
			TextWriter console = Console.Out;
			// The SMS stub writes to standard output, so the console is redirected to catch the
			// message. The finally block restores it even if sending throws.
			Console.SetOut(output);
			try { client.ExecuteCommand(); }
			finally { Console.SetOut(console); }

			// The password, the command text and the value 15 are joined. With no DeviceNumberType
			// set, the message goes out as International.
			Assert.Equal("SMS (International) +4366412345: 123456INT15", output.ToString().Trim());
			string[] log = File.ReadAllLines(_env.Path("sms.log"));
			// The log holds its header and one row.
			Assert.Equal(2, log.Length);
			// The logged command hides the password with one star for each of its six characters
			// and ends with the command name.
			Assert.EndsWith("\tDefault\t1\t******INT15\tIntervall", log[1]);

			InputParameterForm refused = new InputParameterForm(client.ParameterList);
			Panel panel = Field<Panel>(refused, "MainPanel");
			// The parameter's check refuses 61, and the exception carries the very control that
			// held it.
			panel.Controls[1].Text = "61";
			CommandException ex = Assert.Throws<CommandException>(() => UiCommons.SetValues(panel.Controls, client.ParameterList));
			Assert.Same(panel.Controls[1], ex.ErrorControl);
		}

		[Fact]
		public void CommandInfoTellsHeadingsFromCommandsAndFallsBackToTheName()
		{
			RosebudClient client = _env.Client();

			// Row 0 is a heading and is selected at start, so no command counts as selected.
			Assert.False(client.IsSelectedCommand);
			Select(client, 1);
			Assert.True(client.IsSelectedCommand);
			Assert.Equal("Fragt den Status des Geräts ab.", client.SelectedCommandDescription);
			// The native command is the template as written, with its placeholder still in it.
			Assert.Equal("{pwd}STATUS", client.SelectedCommandNative);
			Select(client, 2);
			// Position has no description, so its name is given instead.
			Assert.Equal("Position", client.SelectedCommandDescription);
		}

		/// <summary>
		/// A is degrees, minutes and seconds, B is degrees and decimal minutes, and C is decimal
		/// degrees; with no mode chosen, the form turns A into B. Degrees take three typed digits.
		/// For example, 048 12 30 is 12.5 minutes, shown as 12, 50', and 12.5 / 60 = 0.20833
		/// degrees.
		/// </summary>
		[Theory]
		[InlineData(null, "0481230", "0160730", "48° 12, 50'", "016° 07, 50'")]
		[InlineData("A2CMenuItem_Click", "0481230", "0160730", "48, 20833°", "016, 12500°")]
		[InlineData("B2AMenuItem_Click", "0481250", "0160750", "48° 12' 30\"", "016° 07' 30\"")]
		[InlineData("B2CMenuItem_Click", "0481250", "0160750", "48, 20833°", "016, 12500°")]
		[InlineData("C2AMenuItem_Click", "04820833", "01612500", "48° 12' 30\"", "016° 07' 30\"")]
		[InlineData("C2BMenuItem_Click", "04820833", "01612500", "48° 12, 50'", "016° 07, 50'")]
		[InlineData("C2AMenuItem_Click", "04899999", "01600001", "48° 59' 59\"", "016° 00' 00\"")]
		[InlineData("C2BMenuItem_Click", "04899999", "01600001", "48° 59, 99'", "016° 00, 00'")]
		public void GpsCalculatorConvertsTypedCoordinatesInEachMode(string mode, string latitude, string longitude,
			string latitudeResult, string longitudeResult)
		{
			GpsCalculatorForm form = new GpsCalculatorForm();
			if (mode != null) Click(form, mode);
			TextBox latitudeBox = Field<TextBox>(form, "LatitudeTextBox");
			TextBox longitudeBox = Field<TextBox>(form, "LongitudeTextBox");

			// The last two rows lie just below a whole degree: 0.99999 degrees stays at 59 minutes
			// and does not carry into 49 degrees.
			KeyUp(latitudeBox, Digits(latitude));
			KeyUp(longitudeBox, Digits(longitude));

			Assert.Equal(latitudeResult, Field<Label>(form, "LatitudeResult").Text);
			Assert.Equal(longitudeResult, Field<Label>(form, "LongitudeResult").Text);
			// F8 is expected to clear the box, leaving no digit in it.
			KeyUp(latitudeBox, Keys.F8);
			Assert.DoesNotContain(latitudeBox.Text, c => char.IsDigit(c));
		}

		[Fact]
		public void MapHandOffWritesTheOverlayAndStartsTheMapPrograms()
		{
			// Both programs are scripts that record the arguments they were started with.
			string navigator = _env.Script("ttn");
			string browser = _env.Script("browser");
			// The map settings live under a second manufacturer key, which SetMap writes.
			_env.SetMap("TTNMapDirectory", _env.Folder);
			_env.SetMap("TTNExecutable", navigator);
			_env.SetMap("DradarioGetMapUrl", "http://map.example/?lat={LAT}&lon={LON}");
			_env.SetMap("DradarioGetMapMode", 1);
			_env.SetMap("DradarioGetMapExecutable", browser);
			GpsCalculatorForm form = new GpsCalculatorForm();
			KeyUp(Field<TextBox>(form, "LatitudeTextBox"), Digits("0481230"));
			KeyUp(Field<TextBox>(form, "LongitudeTextBox"), Digits("0160730"));

			Click(form, "TomTomMenuItem_Click");
			Click(form, "DradarioGetMapMenuItem_Click");

			Zentevo.Navigation.Gps.Place place = new PoiFile(_env.Path("Rosebud.ov2")).GetFirstPlace();
			// The typed 48 12 30 reaches the overlay as decimal degrees times 100000: 12.5 / 60 =
			// 0.20833, giving 4820833.
			Assert.Equal(4820833, place.Latitude);
			Assert.Equal(1612500, place.Longitude);
			// The navigator is started with no arguments.
			Assert.Equal(string.Empty, ArgumentsOf(navigator));
			// With mode 1, the placeholders take the degrees-and-decimal-minutes digits, so 12.5
			// minutes is written as 1250. The latitude loses its leading zero, while the longitude
			// keeps it.
			Assert.Equal("http://map.example/?lat=481250&lon=0160750", ArgumentsOf(browser));
		}

		[Fact]
		public void SmsLogInformationCountsTheSentMessages()
		{
			string log = _env.Path("sms.log");
			DateTime now = DateTime.Now;
			// This is the first day of last month; adding three days stays within that month
			// whatever today is.
			DateTime lastMonth = new DateTime(now.Year, now.Month, 1).AddMonths(-1);
			File.WriteAllLines(log, new[]
			{
				"Time\tProfile\tSMSMode\tCmdNative\tCmdName",
				Row(lastMonth.AddMonths(-1), 1),
				Row(lastMonth, 1),
				Row(lastMonth.AddDays(3), 1),
				Row(now, 0),
				Row(now, 1)
			});
			_env.Set("Init.Log", "SMSLog", log);

			// The row from two months back falls outside all three periods, and the row with
			// SMSMode 0 is not counted, which gives 2, 1 and 1.
			Assert.Equal("\nLetztes Monat\n  SMS: 2\n\nAktuelles Monat\n  SMS: 1\n\nHeute\n  SMS: 1",
				_env.Client().GetSmsLogInformation());
			// One row with only three fields makes the whole log invalid.
			File.AppendAllText(log, "2020-01-01T00:00:00\tDefault\t1\n");
			Assert.Equal("Invalid Log!", _env.Client().GetSmsLogInformation());
			// An empty path switches logging off.
			_env.Set("Init.Log", "SMSLog", string.Empty);
			Assert.Equal("Log is disabled.", _env.Client().GetSmsLogInformation());
		}

		private static string Row(DateTime time, int smsMode)
		{
			// The sortable ISO time comes first, then the profile, mode, masked command and name,
			// matching the header's five columns.
			return time.ToString("s") + "\tDefault\t" + smsMode + "\t******STATUS\tStatus";
		}

		[Fact]
		public void OpenSmsLogStartsTheConfiguredViewer()
		{
			string viewer = _env.Script("viewer");
			_env.Set("Init.Log", "SMSLog", _env.Path("sms.log"));
			_env.Set("Init.Log", "SMSLogViewer", viewer);

			_env.Client().ViewSmsLogFile();

			// The viewer receives the log path as its one argument.
			Assert.Equal(_env.Path("sms.log"), ArgumentsOf(viewer));
		}

		[Fact]
		public void ProfileInfoShowsTheClientMaskedUntilThePasswordIsConfirmed()
		{
			_env.Set("Profile.Default", "DeviceNumber", "+4366412345");
			// Number type 2 is National in the AddressType enum.
			_env.Set("Profile.Default", "DeviceNumberType", 2);
			RosebudClient client = _env.Client();
			client.Password = "123456";
			ProfileInfoForm form = new ProfileInfoForm(client);
			// The form is shown before its fields are read and is closed in finally, even when an
			// assertion fails.
			form.Show();
			try
			{
				TextBox number = Field<TextBox>(form, "DeviceNumberTextBox");
				TextBox password = Field<TextBox>(form, "DevicePasswordTextBox");
				Assert.Equal("Default", Field<TextBox>(form, "ProfileNameTextBox").Text);
				Assert.Equal(_env.Path("Default.rb"), Field<TextBox>(form, "DeviceFileNameTextBox").Text);
				Assert.Equal("Standardgerät", Field<TextBox>(form, "DeviceNameTextBox").Text);
				Assert.Equal("National", Field<ComboBox>(form, "DeviceNumberTypeComboBox").Text);
				Assert.Equal("+4366412345", number.Text);
				Assert.Equal("123456", password.Text);
				// Both the number and the password start masked with stars.
				Assert.Equal('*', number.PasswordChar);
				Assert.Equal('*', password.PasswordChar);

				// Once the matching confirmation is typed, the two menu handlers switch both boxes
				// to plain text.
				Field<TextBox>(form, "DevicePasswordConfirmTextBox").Text = "123456";
				Click(form, "DeviceNumberMenuItem_Click");
				Click(form, "DevicePasswordMenuItem_Click");
				Assert.Equal('\0', number.PasswordChar);
				Assert.Equal('\0', password.PasswordChar);
			}
			finally
			{
				form.Close();
			}
		}

		[Fact]
		public void ProfileChangeReadsTheOtherProfilesSettings()
		{
			// A second configuration with a single command.
			File.WriteAllText(_env.Path("Auto.rb"),
				"<rosebud name=\"Auto\"><command name=\"Hupe\" cmd=\"{pwd}HORN\" /></rosebud>");
			_env.Set("Init.Common", "AllProfiles", new[] { "Default", "Auto" });
			_env.Set("Init.Common", "CurrentProfile", "Default");
			_env.Set("Profile.Auto", "ConfigurationFile", "Auto.rb");
			_env.Set("Profile.Auto", "DeviceNumber", "0815");
			// PasswordNeeded 0 lets Execute run without any password being entered.
			_env.Set("Profile.Auto", "PasswordNeeded", 0);
			MainForm form = new MainForm();
			// The null is wrapped in an array. Passed alone to the params parameter, it would
			// become the argument array itself instead of one null argument.
			Call(form, "SetProfile", new object[] { null });
			Call(form, "FillProfilesMenu");
			MenuItem profiles = Field<MenuItem>(form, "ProfileMenuItem");
			Assert.Equal(2, profiles.MenuItems.Count);

			// Clicking the second entry switches to Auto and reads that profile's settings.
			profiles.MenuItems[1].PerformClick();

			RosebudClient client = Field<RosebudClient>(form, "_client");
			Assert.Equal("Auto", client.CurrentProfile);
			Assert.Equal("Auto", client.ConfigurationName);
			Assert.Equal("0815", client.DeviceNumber);
			Assert.False(client.PasswordNeeded);
			Assert.True(Field<MenuItem>(form, "ExecuteMenuItem").Enabled);
		}
	}
}
