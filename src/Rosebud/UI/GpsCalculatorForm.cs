/*
 * Converts a latitude and longitude pair between three GPS notations, A, B and C, from digits
 * typed into two read-only fields shaped by templates for each notation. The CalcMode setter picks
 * the source and target notation, ticks the matching menu item and refills the fields. The KeyUp
 * handlers route digit keys through AddNumber, which fills the next placeholder and calls
 * Calculate. Calculate runs only once neither field has a placeholder left; it parses the source,
 * derives all three notations into shared fields and shows the target one. The map menu handlers
 * later read those fields. The _ignoreNext flag, set at startup and on every mode change, makes
 * the next digit key be dropped.
 */
using System;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using Zentevo.Navigation;
using Zentevo.Navigation.Gps;

namespace Zentevo.Rosebud.UI
{
	/// <summary>
	/// GPS-Rechner, mit dem man GPS-Koordinaten konvertieren kann
	/// </summary>
	/// <remarks>
	/// Dieses Fenster kann GPS-Koordinaten in drei Varianten
	/// umrechnen:
	/// 
	///			A	Grad, Minuten und Sekunden		<br/>
	///			B	Grad und Dezimalminuten			<br/>
	///			C	Dezimalgrad						<br/>
	/// 
	/// </remarks>
	public class GpsCalculatorForm : System.Windows.Forms.Form
	{
		#region	member variables

		/// <summary>
		/// Current source and target notation; written only through the CalcMode property, so the
		/// menu checks and field templates stay in step with it.
		/// </summary>
		private			GpsConverterModeEx
						_calcMode;

		/// <summary>
		/// When true, the next call to AddNumber(TextBox, int) discards its digit and clears the
		/// flag; set by the constructor and by every mode menu handler.
		/// </summary>
		private			bool
						_ignoreNext;

		/// <summary>
		/// Calculate rewrites this and the next two fields together on each complete input, so they
		/// always describe the same last computed coordinate.
		/// </summary>
		private			DegreesMinutesSeconds
						_degreesMinutesSeconds;

		/// <summary>
		/// Read later by the dradario map handler.
		/// </summary>
		private			DegreesDecimalMinutes
						_degreesDecimalMinutes;

		/// <summary>
		/// Read later by the TomTom map handler.
		/// </summary>
		private			DecimalDegrees
						_decimalDegrees;

		private			System.Windows.Forms.Label
						LatitudeLabel;

		private			System.Windows.Forms.TextBox
						LatitudeTextBox;

		private			System.Windows.Forms.Label
						LongitudeLabel;

		private			System.Windows.Forms.TextBox
						LongitudeTextBox;

		private			System.Windows.Forms.Label
						LongitudeResultLabel;

		private			System.Windows.Forms.Label
						LongitudeResult;

		private			System.Windows.Forms.Label
						LatitudeResultLabel;

		private			System.Windows.Forms.Label
						LatitudeResult;

		private			System.Windows.Forms.MainMenu
						MainMenu;

		private			System.Windows.Forms.MenuItem
						MenuMenuItem;

		private			System.Windows.Forms.MenuItem
						CloseMenuItem;

		private			System.Windows.Forms.MenuItem
						A2BMenuItem;

		private			System.Windows.Forms.MenuItem
						A2CMenuItem;

		private			System.Windows.Forms.MenuItem
						B2AMenuItem;

		private			System.Windows.Forms.MenuItem
						B2CMenuItem;

		private			System.Windows.Forms.MenuItem
						C2AMenuItem;

		private			System.Windows.Forms.MenuItem
						C2BMenuItem;

		private			System.Windows.Forms.MenuItem
						InformationMenuItem;

		private			System.Windows.Forms.MenuItem
						Separator1MenuItem;

		private			System.Windows.Forms.MenuItem
						MapIntegrationsMenuItem;

		private			System.Windows.Forms.MenuItem
						TomTomMenuItem;

		private			System.Windows.Forms.MenuItem
						DradarioGetMapMenuItem;

		/// <summary>
		/// Its availability flags decide both the handler wiring in the constructor and the
		/// enabling of map items each time the menu opens.
		/// </summary>
		private			readonly MapIntegrations	
						_mapIntegrations = new MapIntegrations("PelviNor", "Rosebud");
		#endregion

		#region	Konstruktoren

		/// <summary>
		/// GPS-Rechner 
		/// </summary>
		public GpsCalculatorForm()
		{
			// Controls must exist before CalcMode is set, since the setter writes their checks and
			// texts.
			InitializeComponent();

			// Set before the first mode so that the first digit key after opening is dropped, just
			// as after a mode change.
			_ignoreNext = true;
			// Default mode A to B, which ticks A2BMenuItem and loads both templates.
			CalcMode = new GpsConverterModeEx(
				GpsCoordinateType.A, GpsCoordinateType.B);

			// Click handlers are attached only for integrations that exist; the items still start
			// disabled and are enabled in UpdateMapIntegrationMenus.
			if(_mapIntegrations.HasTomTomNavigator)
				TomTomMenuItem.Click += new System.EventHandler(TomTomMenuItem_Click);
			if(_mapIntegrations.HasDradarioGetMap)
				DradarioGetMapMenuItem.Click += new System.EventHandler(DradarioGetMapMenuItem_Click);
		}
	
		#endregion

		#region	Eigenschaften

		/// <summary>
		/// Der eingestellte Umrechnungsmodus
		/// </summary>
		private GpsConverterModeEx
		CalcMode
		{
			get
			{
				return(_calcMode);
			}

			// Unticks all six mode items and ticks the one matching Source and Destination, or
			// none if the two are equal. It then resets both inputs to the source template and
			// both results to the target template, discarding typed digits, and focuses latitude.
			set
			{
				// Stored first, because the checks and templates below read _calcMode.
				_calcMode = value;

				// Alle Menu-Punkte ausschalten
				A2BMenuItem.Checked = A2CMenuItem.Checked = false;
				B2AMenuItem.Checked = B2CMenuItem.Checked = false;
				C2AMenuItem.Checked = C2BMenuItem.Checked = false;

				// Eingestellter Punkt wird eingeschaltet
				if(_calcMode.Source == GpsCoordinateType.A && 
						_calcMode.Destination == GpsCoordinateType.B)
					A2BMenuItem.Checked = true;

				else if(_calcMode.Source == GpsCoordinateType.A && 
					_calcMode.Destination == GpsCoordinateType.C)
					A2CMenuItem.Checked = true;

				else if(_calcMode.Source == GpsCoordinateType.B && 
					_calcMode.Destination == GpsCoordinateType.A)
					B2AMenuItem.Checked = true;

				else if(_calcMode.Source == GpsCoordinateType.B && 
					_calcMode.Destination == GpsCoordinateType.C)
					B2CMenuItem.Checked = true;

				else if(_calcMode.Source == GpsCoordinateType.C && 
					_calcMode.Destination == GpsCoordinateType.A)
					C2AMenuItem.Checked = true;

				else if(_calcMode.Source == GpsCoordinateType.C && 
					_calcMode.Destination == GpsCoordinateType.B)
					C2BMenuItem.Checked = true;

				// Standardvorgaben für Erfassungsfelder und Resultate
				LatitudeTextBox.Text = GpsCoordinateTemplate.
					GetLatitudeTemplate(_calcMode.Source);
				LongitudeTextBox.Text = GpsCoordinateTemplate.
					GetLongitudeTemplate(_calcMode.Source);

				// Results show the target template until Calculate overwrites them.
				LatitudeResult.Text = GpsCoordinateTemplate.
					GetLatitudeTemplate(_calcMode.Destination);
				LongitudeResult.Text = GpsCoordinateTemplate.
					GetLongitudeTemplate(_calcMode.Destination);

				// Focus auf das erste Erfassungsfeld setzen
				LatitudeTextBox.Focus();
			}
		}

		/// <summary>
		/// True once neither input field contains the placeholder character, meaning every digit
		/// position is filled; Calculate and the map menus depend on it.
		/// </summary>
		private bool
		IsValid
		{
			get
			{
				return(LatitudeTextBox.Text.IndexOf(GpsCoordinateTemplate.Placeholder) == -1 &&
					LongitudeTextBox.Text.IndexOf(GpsCoordinateTemplate.Placeholder) == -1);
			}
		}

		#endregion

		#region	Methoden

		/// <summary>
		/// Hilfsfunktion zum Ermitteln der Einzelwerte 
		/// </summary>
		private static string[]
		SplitGpsValues(string gpsValue)
		{
			// Always three slots; slots that no piece reaches stay empty.
			string[]	gpsValues = new string[3] { string.Empty, string.Empty, string.Empty };
			// Runs of separators give empty pieces, which the loop below skips.
			string[]	splitGpsValues = gpsValue.Split(new char[] {' ', '°', '"', '\'', ','});
			int			i = 0;

			// nur wirklich belegte Werte annehmen
			foreach(string str in splitGpsValues)
			{
				// Non-empty pieces fill the slots in order; for example 48° 12' 30" splits into
				// 48, 12 and 30.
				if(str != string.Empty)
					gpsValues[i++] = str;
			}

			return(gpsValues);
		}

		/// <summary>
		/// Both input boxes are read-only, so their text changes only through templates and the
		/// KeyUp handlers; the map submenu and its two items start disabled.
		/// </summary>
		private void InitializeComponent()
		{
			MainMenu = new System.Windows.Forms.MainMenu();
			CloseMenuItem = new System.Windows.Forms.MenuItem();
			MenuMenuItem = new System.Windows.Forms.MenuItem();
			InformationMenuItem = new System.Windows.Forms.MenuItem();
			MapIntegrationsMenuItem = new System.Windows.Forms.MenuItem();
			TomTomMenuItem = new System.Windows.Forms.MenuItem();
			DradarioGetMapMenuItem = new System.Windows.Forms.MenuItem();
			Separator1MenuItem = new System.Windows.Forms.MenuItem();
			A2BMenuItem = new System.Windows.Forms.MenuItem();
			A2CMenuItem = new System.Windows.Forms.MenuItem();
			B2AMenuItem = new System.Windows.Forms.MenuItem();
			B2CMenuItem = new System.Windows.Forms.MenuItem();
			C2AMenuItem = new System.Windows.Forms.MenuItem();
			C2BMenuItem = new System.Windows.Forms.MenuItem();
			LatitudeTextBox = new System.Windows.Forms.TextBox();
			LatitudeLabel = new System.Windows.Forms.Label();
			LongitudeTextBox = new System.Windows.Forms.TextBox();
			LongitudeLabel = new System.Windows.Forms.Label();
			LongitudeResultLabel = new System.Windows.Forms.Label();
			LatitudeResultLabel = new System.Windows.Forms.Label();
			LatitudeResult = new System.Windows.Forms.Label();
			LongitudeResult = new System.Windows.Forms.Label();
			// 
			// MainMenu
			// 
			this.MainMenu.MenuItems.Add(this.CloseMenuItem);
			this.MainMenu.MenuItems.Add(this.MenuMenuItem);
			// 
			// CloseMenuItem
			// 
			CloseMenuItem.Text = "Schließen";
			CloseMenuItem.Click += new System.EventHandler(this.CloseMenuItem_Click);
			// 
			// MenuMenuItem
			// 
			this.MenuMenuItem.MenuItems.Add(this.InformationMenuItem);
			this.MenuMenuItem.MenuItems.Add(this.MapIntegrationsMenuItem);
			this.MenuMenuItem.MenuItems.Add(this.Separator1MenuItem);
			this.MenuMenuItem.MenuItems.Add(this.A2BMenuItem);
			this.MenuMenuItem.MenuItems.Add(this.A2CMenuItem);
			this.MenuMenuItem.MenuItems.Add(this.B2AMenuItem);
			this.MenuMenuItem.MenuItems.Add(this.B2CMenuItem);
			this.MenuMenuItem.MenuItems.Add(this.C2AMenuItem);
			this.MenuMenuItem.MenuItems.Add(this.C2BMenuItem);
			MenuMenuItem.Text = "Menü";
			MenuMenuItem.Popup += new System.EventHandler(this.MenuMenuItem_Popup);
			// 
			// InformationMenuItem
			// 
			InformationMenuItem.Text = "Info";
			InformationMenuItem.Click += new System.EventHandler(this.InformationMenuItem_Click);
			// 
			// MapIntegrationsMenuItem
			// 
			MapIntegrationsMenuItem.Enabled = false;
			this.MapIntegrationsMenuItem.MenuItems.Add(this.TomTomMenuItem);
			this.MapIntegrationsMenuItem.MenuItems.Add(this.DradarioGetMapMenuItem);
			MapIntegrationsMenuItem.Text = "Karte";
			// 
			// TomTomMenuItem
			// 
			TomTomMenuItem.Enabled = false;
			TomTomMenuItem.Text = "TTN";
			// 
			// DradarioGetMapMenuItem
			// 
			DradarioGetMapMenuItem.Enabled = false;
			DradarioGetMapMenuItem.Text = "dradario";
			// 
			// Separator1MenuItem
			// 
			Separator1MenuItem.Text = "-";
			// 
			// A2BMenuItem
			// 
			A2BMenuItem.Text = "A -> B";
			A2BMenuItem.Click += new System.EventHandler(this.A2BMenuItem_Click);
			// 
			// A2CMenuItem
			// 
			A2CMenuItem.Text = "A -> C";
			A2CMenuItem.Click += new System.EventHandler(this.A2CMenuItem_Click);
			// 
			// B2AMenuItem
			// 
			B2AMenuItem.Text = "B -> A";
			B2AMenuItem.Click += new System.EventHandler(this.B2AMenuItem_Click);
			// 
			// B2CMenuItem
			// 
			B2CMenuItem.Text = "B -> C";
			B2CMenuItem.Click += new System.EventHandler(this.B2CMenuItem_Click);
			// 
			// C2AMenuItem
			// 
			C2AMenuItem.Text = "C -> A";
			C2AMenuItem.Click += new System.EventHandler(this.C2AMenuItem_Click);
			// 
			// C2BMenuItem
			// 
			C2BMenuItem.Text = "C -> B";
			C2BMenuItem.Click += new System.EventHandler(this.C2BMenuItem_Click);
			// 
			// LatitudeTextBox
			// 
			this.LatitudeTextBox.Font = new System.Drawing.Font("Courier New", 11.25F, System.Drawing.FontStyle.Regular);
			this.LatitudeTextBox.Location = new System.Drawing.Point(80, 16);
			this.LatitudeTextBox.ReadOnly = true;
			this.LatitudeTextBox.Size = new System.Drawing.Size(88, 24);
			this.LatitudeTextBox.Text = string.Empty;
			this.LatitudeTextBox.KeyUp += new System.Windows.Forms.KeyEventHandler(this.LatitudeTextBox_KeyUp);
			// 
			// LatitudeLabel
			// 
			this.LatitudeLabel.Location = new System.Drawing.Point(8, 16);
			this.LatitudeLabel.Size = new System.Drawing.Size(56, 22);
			this.LatitudeLabel.Text = "Breite:";
			// 
			// LongitudeTextBox
			// 
			this.LongitudeTextBox.Font = new System.Drawing.Font("Courier New", 11.25F, System.Drawing.FontStyle.Regular);
			this.LongitudeTextBox.Location = new System.Drawing.Point(80, 56);
			this.LongitudeTextBox.ReadOnly = true;
			this.LongitudeTextBox.Size = new System.Drawing.Size(88, 24);
			this.LongitudeTextBox.Text = string.Empty;
			this.LongitudeTextBox.KeyUp += new System.Windows.Forms.KeyEventHandler(this.LongitudeTextBox_KeyUp);
			// 
			// LongitudeLabel
			// 
			this.LongitudeLabel.Location = new System.Drawing.Point(8, 56);
			this.LongitudeLabel.Size = new System.Drawing.Size(56, 22);
			this.LongitudeLabel.Text = "Länge:";
			// 
			// LongitudeResultLabel
			// 
			this.LongitudeResultLabel.Location = new System.Drawing.Point(8, 144);
			this.LongitudeResultLabel.Size = new System.Drawing.Size(64, 22);
			this.LongitudeResultLabel.Text = "Länge:";
			// 
			// LatitudeResultLabel
			// 
			this.LatitudeResultLabel.Location = new System.Drawing.Point(8, 104);
			this.LatitudeResultLabel.Size = new System.Drawing.Size(64, 22);
			this.LatitudeResultLabel.Text = "Breite:";
			// 
			// LatitudeResult
			// 
			this.LatitudeResult.Location = new System.Drawing.Point(80, 104);
			this.LatitudeResult.Size = new System.Drawing.Size(88, 22);
			this.LatitudeResult.Text = "-";
			// 
			// LongitudeResult
			// 
			this.LongitudeResult.Location = new System.Drawing.Point(80, 144);
			this.LongitudeResult.Size = new System.Drawing.Size(88, 22);
			this.LongitudeResult.Text = "-";
			// 
			// GpsCalculatorForm
			// 
			this.Controls.Add(this.LatitudeLabel);
			this.Controls.Add(this.LatitudeTextBox);
			this.Controls.Add(this.LongitudeTextBox);
			this.Controls.Add(this.LongitudeLabel);
			this.Controls.Add(this.LongitudeResultLabel);
			this.Controls.Add(this.LatitudeResultLabel);
			this.Controls.Add(this.LatitudeResult);
			this.Controls.Add(this.LongitudeResult);
			this.Menu = this.MainMenu;
			this.Text = "Rosebud GPS-Rechner";
		}

		/// <summary>
		/// Erfassungs-Felder mit einer Ziffer belegen
		/// </summary>
		private void AddNumber(TextBox textBox, int number)
		{
			// eine Ziffer zuvor gedrückt
			// (das kommt manchmal irgendwie auch doppelt)
			if(_ignoreNext)
			{
				// Clearing the flag here means only one key press after a mode change is lost.
				_ignoreNext = false;
				return;
			}

			// ist die gewünschte Koordinate schon vollständig erfasst
			if(textBox.Text.IndexOf(GpsCoordinateTemplate.Placeholder) == -1)
				return;

			// A field with no placeholder left takes no more digits until F8 resets it. Otherwise
			// the first placeholder gets the digit, so 7 becomes '7'.
			StringBuilder	stringBuilder = new StringBuilder(textBox.Text);
			int				textLength = textBox.Text.Length;
			for(int i = 0; i < textLength; i++)
			{
				if(stringBuilder[i] == GpsCoordinateTemplate.Placeholder)
				{
					// number comes from the key switch as 0 to 9, so '0' plus number is the
					// matching digit character.
					stringBuilder[i] = (char) ('0' + number);
					break;
				}
			}

			textBox.Text = stringBuilder.ToString();

			// den Cursor an die passendefolgende Stelle positionieren
			int		pos = textBox.Text.IndexOf(GpsCoordinateTemplate.Placeholder);
			// The caret moves to the next placeholder, or to the end when the field is now full.
			if(pos == -1)
				textBox.Select(textBox.TextLength, 0);
			else
				textBox.Select(pos, 0);

			// Calculate returns early until both fields are full, so results change only when the
			// last remaining placeholder across both fields is filled.
			Calculate();
		}

		/// <summary>
		/// Koordinaten umrechnen
		/// </summary>
		private void Calculate()
		{
			// hier sicherstellen, dass beide Felder korrekt gefüllt sind
			if(!IsValid)
				return;

			// Each field yields up to three parts; which of them are used depends on the source
			// notation.
			string[]	latitude = SplitGpsValues(LatitudeTextBox.Text);
			string[]	longitude = SplitGpsValues(LongitudeTextBox.Text);
		
			// Each branch parses the source, derives the other two notations through GpsConverter
			// and keeps all three in the fields, then displays only the target.
			if(CalcMode.Source == GpsCoordinateType.A)
			{
				_degreesMinutesSeconds = new DegreesMinutesSeconds();
				_degreesMinutesSeconds.LatitudeDegrees = latitude[0];
				_degreesMinutesSeconds.LatitudeMinutes = latitude[1];
				_degreesMinutesSeconds.LatitudeSeconds = latitude[2];
				_degreesMinutesSeconds.LongitudeDegrees = longitude[0];
				_degreesMinutesSeconds.LongitudeMinutes = longitude[1];
				_degreesMinutesSeconds.LongitudeSeconds = longitude[2];
				_degreesDecimalMinutes = GpsConverter.
					GetDegreesDecimalMinutes(_degreesMinutesSeconds);
				_decimalDegrees = GpsConverter.GetDecimalDegrees(
					_degreesMinutesSeconds);

				// Any target other than B is shown in notation C.
				if(CalcMode.Destination == GpsCoordinateType.B)
				{
					LatitudeResult.Text = GpsCoordinateTemplate.GetLatitudeValue(
						_degreesDecimalMinutes);
					LongitudeResult.Text = GpsCoordinateTemplate.GetLongitudeValue(
						_degreesDecimalMinutes);
				}
				else
				{
					LatitudeResult.Text = GpsCoordinateTemplate.GetLatitudeValue(
						_decimalDegrees);
					LongitudeResult.Text = GpsCoordinateTemplate.GetLongitudeValue(
						_decimalDegrees);
				}
			}

			else if(CalcMode.Source == GpsCoordinateType.B)
			{
				_degreesDecimalMinutes = new DegreesDecimalMinutes();
				_degreesDecimalMinutes.LatitudeDegrees = latitude[0];
				_degreesDecimalMinutes.LatitudeMinutes = latitude[1];
				_degreesDecimalMinutes.LatitudeHMinutes = latitude[2];
				_degreesDecimalMinutes.LongitudeDegrees = longitude[0];
				_degreesDecimalMinutes.LongitudeMinutes = longitude[1];
				_degreesDecimalMinutes.LongitudeHMinutes = longitude[2];
				_degreesMinutesSeconds = GpsConverter.
					GetDegreesMinutesSeconds(_degreesDecimalMinutes);
				_decimalDegrees = GpsConverter.GetDecimalDegrees(
					_degreesDecimalMinutes);

				// Any target other than A is shown in notation C.
				if(CalcMode.Destination == GpsCoordinateType.A)
				{
					LatitudeResult.Text = GpsCoordinateTemplate.GetLatitudeValue(
						_degreesMinutesSeconds);
					LongitudeResult.Text = GpsCoordinateTemplate.GetLongitudeValue(
						_degreesMinutesSeconds);
				}
				else
				{
					LatitudeResult.Text = GpsCoordinateTemplate.GetLatitudeValue(
						_decimalDegrees);
					LongitudeResult.Text = GpsCoordinateTemplate.GetLongitudeValue(
						_decimalDegrees);
				}
			}

			else if(CalcMode.Source == GpsCoordinateType.C)
			{
				_decimalDegrees = new DecimalDegrees();

                // Notation C uses only the first two parts of each field; a third part from
                // SplitGpsValues is ignored.
                _decimalDegrees.LatitudeDegrees = latitude[0];
                _decimalDegrees.LatitudeDecimals = latitude[1];
                _decimalDegrees.LongitudeDegrees = longitude[0];
                _decimalDegrees.LongitudeDecimals = longitude[1];

				// Ergebnis in eine andere GPS-Notation übertragen
				_degreesMinutesSeconds = GpsConverter.
					GetDegreesMinutesSeconds(_decimalDegrees);
				_degreesDecimalMinutes = GpsConverter.
					GetDegreesDecimalMinutes(_decimalDegrees);

				// Any target other than A is shown in notation B.
				if(CalcMode.Destination == GpsCoordinateType.A)
				{
					LatitudeResult.Text = GpsCoordinateTemplate.GetLatitudeValue(
						_degreesMinutesSeconds);
					LongitudeResult.Text = GpsCoordinateTemplate.GetLongitudeValue(
						_degreesMinutesSeconds);
				}
				else
				{
					LatitudeResult.Text = GpsCoordinateTemplate.GetLatitudeValue(
						_degreesDecimalMinutes);
					LongitudeResult.Text = GpsCoordinateTemplate.GetLongitudeValue(
						_degreesDecimalMinutes);
				}
			}

			AssertCalculation();
		}

		/// <summary>
		/// Erfassungsfeld auf den Ausgangszustand zurücksetzen
		/// </summary>
		private void Empty(TextBox textBox)
		{
			// Resets only the field passed in, to the template of the current source notation; the
			// results keep their last text and _ignoreNext is left as it is.
			if(textBox == LatitudeTextBox)
				LatitudeTextBox.Text = GpsCoordinateTemplate.GetLatitudeTemplate(CalcMode.Source);

			if(textBox == LongitudeTextBox)
				LongitudeTextBox.Text = GpsCoordinateTemplate.GetLongitudeTemplate(CalcMode.Source);
		}

		/// <summary>
		/// Erfassungsfelder mit einer Ziffer belegen
		/// </summary>
		private void AddNumber(KeyEventArgs e, TextBox textBox)
		{
			// Keys D0 to D9 enter that digit, F8 resets the field to its template, and any other
			// key is ignored.
			switch(e.KeyCode)
			{
				case Keys.D0:
					AddNumber(textBox, 0);
					break;

				case Keys.D1:
					AddNumber(textBox, 1);
					break;

				case Keys.D2:
					AddNumber(textBox, 2);
					break;

				case Keys.D3:
					AddNumber(textBox, 3);
					break;

				case Keys.D4:
					AddNumber(textBox, 4);
					break;

				case Keys.D5:
					AddNumber(textBox, 5);
					break;

				case Keys.D6:
					AddNumber(textBox, 6);
					break;

				case Keys.D7:
					AddNumber(textBox, 7);
					break;

				case Keys.D8:
					AddNumber(textBox, 8);
					break;

				case Keys.D9:
					AddNumber(textBox, 9);
					break;

				case Keys.F8:
					Empty(textBox);
					break;
			}
		}

		#endregion

		#region	Event-Handler

		/// <summary>
		/// Zifferneingabe
		/// </summary>
		private void LatitudeTextBox_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			AddNumber(e, LatitudeTextBox);
		}

		/// <summary>
		/// Zifferneingabe
		/// </summary>
		private void LongitudeTextBox_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			AddNumber(e, LongitudeTextBox);
		}

		/// <summary>
		/// Fenster wieder schließen
		/// </summary>
		private void CloseMenuItem_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Zeige kurze Anleitung mit Beispielen
		/// </summary>
		private void InformationMenuItem_Click(object sender, System.EventArgs e)
		{
			string		infoText =
				"A\n" +
				"  Grade, Minuten und \n" + 
				"  Sekunden\n" + 
				"\n" + 
				"B\n" + 
				"  Grad und Dezimalminuten\n" + 
				"\n" + 
				"C\n" + 
				"  Dezimalgrad";

			MessageBox.Show(infoText, "Info");
		}

		/// <summary>
		/// Modus: A nach B
		/// </summary>
		private void A2BMenuItem_Click(object sender, System.EventArgs e)
		{
			// The flag is set before the mode so that the first digit typed in the new mode is
			// dropped; the CalcMode setter then resets both fields.
			_ignoreNext = true;
			CalcMode = new GpsConverterModeEx(GpsCoordinateType.A, GpsCoordinateType.B);
		}

		/// <summary>
		/// Modus: A nach C
		/// </summary>
		private void A2CMenuItem_Click(object sender, System.EventArgs e)
		{
			_ignoreNext = true;
			CalcMode = new GpsConverterModeEx(GpsCoordinateType.A, GpsCoordinateType.C);
		}

		/// <summary>
		/// Modus: B nach A
		/// </summary>
		private void B2AMenuItem_Click(object sender, System.EventArgs e)
		{
			_ignoreNext = true;
			CalcMode = new GpsConverterModeEx(GpsCoordinateType.B, GpsCoordinateType.A);
		}
	
		/// <summary>
		/// Modus: B nach C
		/// </summary>
		private void B2CMenuItem_Click(object sender, System.EventArgs e)
		{
			_ignoreNext = true;
			CalcMode = new GpsConverterModeEx(GpsCoordinateType.B, GpsCoordinateType.C);
		}

		/// <summary>
		/// Modus: C nach A
		/// </summary>
		private void C2AMenuItem_Click(object sender, System.EventArgs e)
		{
			_ignoreNext = true;
			CalcMode = new GpsConverterModeEx(GpsCoordinateType.C, GpsCoordinateType.A);
		}
	
		/// <summary>
		/// Modus: C nach B
		/// </summary>
		private void C2BMenuItem_Click(object sender, System.EventArgs e)
		{
			_ignoreNext = true;
			CalcMode = new GpsConverterModeEx(GpsCoordinateType.C, GpsCoordinateType.B);
		}

		private void MenuMenuItem_Popup(object sender, EventArgs e)
		{
			// Map items are re-evaluated every time the menu opens, since the fields change with
			// each key.
			UpdateMapIntegrationMenus();
		}
	
		#endregion

		private void UpdateMapIntegrationMenus()
		{
			// wenn noch keine integration da ist, gleich mal disablen
			MapIntegrationsMenuItem.Enabled = TomTomMenuItem.Enabled = DradarioGetMapMenuItem.Enabled = false;

			// The submenu and an item are enabled only when that integration exists and both
			// fields are full.
			if(_mapIntegrations.HasTomTomNavigator && this.IsValid)
			{
				MapIntegrationsMenuItem.Enabled = true;
				TomTomMenuItem.Enabled = true;
			}

			if(_mapIntegrations.HasDradarioGetMap && this.IsValid)
			{
				MapIntegrationsMenuItem.Enabled = true;
				DradarioGetMapMenuItem.Enabled = true;
			}
		}

		private void AssertCalculation()
		{
		}

		private void TomTomMenuItem_Click(object sender, EventArgs e)
		{
			AssertCalculation();

			// Uses the C form kept by the last Calculate run; its IsValid result decides whether
			// the navigator opens.
			if(_decimalDegrees.IsValid())
				_mapIntegrations.OpenTomTomNavigator(
					Convert.ToInt32(_decimalDegrees.LatitudeDegrees + _decimalDegrees.LatitudeDecimals),
					Convert.ToInt32(_decimalDegrees.LongitudeDegrees + _decimalDegrees.LongitudeDecimals));
		}

		private void DradarioGetMapMenuItem_Click(object sender, EventArgs e)
		{
			AssertCalculation();

			// Uses the B form kept by the last Calculate run; the three parts of each coordinate
			// are combined with + before conversion to an integer.
			if(_degreesDecimalMinutes.IsValid())
				_mapIntegrations.OpenDradarioGetMap(
					Convert.ToInt32(_degreesDecimalMinutes.LatitudeDegrees + _degreesDecimalMinutes.LatitudeMinutes + _degreesDecimalMinutes.LatitudeHMinutes),
					Convert.ToInt32(_degreesDecimalMinutes.LongitudeDegrees + _degreesDecimalMinutes.LongitudeMinutes + _degreesDecimalMinutes.LongitudeHMinutes));
		}
	}
}
