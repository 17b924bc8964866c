/*
 * Shows the current profile of a RosebudClient as read-only fields on a scrollable panel, with the
 * device number and password masked. Load copies the client's values in, scrolls to the bottom and
 * focuses the confirm box. Revealing the number or the password needs the password typed again in
 * that box. Each menu item checks it through CheckPassword and then toggles its field's mask. The
 * menu popup sets the checkmarks from the current mask state.
 */
namespace Zentevo.Rosebud.UI
{
	using Zentevo.Rosebud.Client;
  using Zentevo.Windows.Forms;
  using Zentevo.WindowsCE.Forms;

  using Zentevo.WindowsMobile.Forms;
  using System;
	using System.Windows.Forms;

  public class ProfileInfoForm : Form
  {
    private readonly RosebudClient _client;

    private Label ProfileNameLabel;
    private TextBox ProfileNameTextBox;
    private Label DeviceNameLabel;
    private TextBox DeviceNameTextBox;
    private Label DeviceNumberLabel;
    private TextBox DeviceNumberTextBox;
    private Label DevicePasswordLabel;
    private TextBox DevicePasswordTextBox;
    private TextBox DevicePasswordConfirmTextBox;
    private Label DevicePasswordConfirmLabel;
    private Label DeviceFileNameLabel;
    private TextBox DeviceFileNameTextBox;
    private Label DeviceNumberTypeLabel;
    private ComboBox DeviceNumberTypeComboBox;
    private Panel MainPanel;
    private VScrollBar MainVerticalScrollBar;
    private MainMenu MainMenu;
    private MenuItem MenuMenuItem;
    private MenuItem DeviceNumberMenuItem;
    private MenuItem DevicePasswordMenuItem;
    private MenuItem CloseMenuItem;

    public ProfileInfoForm(RosebudClient client)
    {
      _client = client;
      this.InitializeComponent();
      // The combo box is filled before Load runs, so Item.SelectItem can find the client's number
      // type there.
      UiCommons.InitializeDeviceNumberTypeComboBox(this.DeviceNumberTypeComboBox);
      new ScrollableFormHelper(this, this.MainPanel, this.MainVerticalScrollBar);
    }

    private void ProfileInfoForm_Load(object sender, System.EventArgs e)
    {
      this.ProfileNameTextBox.Text = _client.CurrentProfile;
      this.DeviceFileNameTextBox.Text = _client.GetFileName();
      this.DeviceNameTextBox.Text = _client.ConfigurationName;
      this.DeviceNumberTextBox.Text = _client.DeviceNumber;
      Item.SelectItem(this.DeviceNumberTypeComboBox, _client.DeviceNumberType);
      this.DevicePasswordTextBox.Text = _client.Password;
      
      this.DeviceFileNameTextBox.SelectionStart = this.DeviceFileNameTextBox.Text.Length;
      this.DeviceFileNameTextBox.SelectionLength = 0;

      // Scrolls to the end so the confirm box, the lowest control at y = 368, is in view when it
      // takes focus.
      this.MainVerticalScrollBar.Value = this.MainVerticalScrollBar.Maximum;

      Zentevo.WindowsMobile.Forms.ControlUtility.SetInputMode(this.DevicePasswordConfirmTextBox, Zentevo.WindowsMobile.Forms.InputMode.Number);
      this.DevicePasswordConfirmTextBox.Focus();
    }

    /// <summary>
    /// Compares the confirm text exactly with the password shown from the client. An empty confirm
    /// box passes only if the password is empty.
    /// </summary>
    private bool CheckPassword()
    {
      if (this.DevicePasswordTextBox.Text == this.DevicePasswordConfirmTextBox.Text)
        return true;

      System.Windows.Forms.MessageBox.Show("Passwort ungültig", "Fehler", MessageBoxButtons.OK, 
        MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
      
      return false;
    }

    private void InitializeComponent()
    {
      this.ProfileNameLabel = new System.Windows.Forms.Label();
      this.ProfileNameTextBox = new System.Windows.Forms.TextBox();
      this.DeviceNameLabel = new System.Windows.Forms.Label();
      this.DeviceNameTextBox = new System.Windows.Forms.TextBox();
      this.DeviceNumberLabel = new System.Windows.Forms.Label();
      this.DeviceNumberTextBox = new System.Windows.Forms.TextBox();
      this.DevicePasswordLabel = new System.Windows.Forms.Label();
      this.DevicePasswordTextBox = new System.Windows.Forms.TextBox();
      this.MainMenu = new System.Windows.Forms.MainMenu();
      this.CloseMenuItem = new System.Windows.Forms.MenuItem();
      this.MenuMenuItem = new System.Windows.Forms.MenuItem();
      this.DeviceNumberMenuItem = new System.Windows.Forms.MenuItem();
      this.DevicePasswordMenuItem = new System.Windows.Forms.MenuItem();
      this.DevicePasswordConfirmTextBox = new System.Windows.Forms.TextBox();
      this.DevicePasswordConfirmLabel = new System.Windows.Forms.Label();
      this.DeviceFileNameLabel = new System.Windows.Forms.Label();
      this.DeviceFileNameTextBox = new System.Windows.Forms.TextBox();
      this.MainPanel = new System.Windows.Forms.Panel();
      this.DeviceNumberTypeLabel = new System.Windows.Forms.Label();
      this.DeviceNumberTypeComboBox = new System.Windows.Forms.ComboBox();
      this.MainVerticalScrollBar = new System.Windows.Forms.VScrollBar();
      // 
      // ProfileNameLabel
      // 
      this.ProfileNameLabel.Location = new System.Drawing.Point(8, 8);
      this.ProfileNameLabel.Size = new System.Drawing.Size(155, 20);
      this.ProfileNameLabel.Text = "Profilname:";
      // 
      // ProfileNameTextBox
      // 
      this.ProfileNameTextBox.Location = new System.Drawing.Point(8, 32);
      this.ProfileNameTextBox.ReadOnly = true;
      this.ProfileNameTextBox.Size = new System.Drawing.Size(155, 25);
      this.ProfileNameTextBox.Text = "-";
      // 
      // DeviceNameLabel
      // 
      this.DeviceNameLabel.Location = new System.Drawing.Point(8, 64);
      this.DeviceNameLabel.Size = new System.Drawing.Size(155, 20);
      this.DeviceNameLabel.Text = "Name:";
      // 
      // DeviceNameTextBox
      // 
      this.DeviceNameTextBox.Location = new System.Drawing.Point(8, 88);
      this.DeviceNameTextBox.ReadOnly = true;
      this.DeviceNameTextBox.Size = new System.Drawing.Size(155, 25);
      this.DeviceNameTextBox.Text = "-";
      // 
      // DeviceNumberLabel
      // 
      this.DeviceNumberLabel.Location = new System.Drawing.Point(8, 176);
      this.DeviceNumberLabel.Size = new System.Drawing.Size(155, 20);
      this.DeviceNumberLabel.Text = "Rufnummer:";
      // 
      // DeviceNumberTextBox
      // 
      this.DeviceNumberTextBox.Location = new System.Drawing.Point(8, 200);
      this.DeviceNumberTextBox.PasswordChar = '*';
      this.DeviceNumberTextBox.ReadOnly = true;
      this.DeviceNumberTextBox.Size = new System.Drawing.Size(155, 25);
      this.DeviceNumberTextBox.Text = "-";
      // 
      // DevicePasswordLabel
      // 
      this.DevicePasswordLabel.Location = new System.Drawing.Point(8, 288);
      this.DevicePasswordLabel.Size = new System.Drawing.Size(155, 20);
      this.DevicePasswordLabel.Text = "Passwort:";
      // 
      // DevicePasswordTextBox
      // 
      this.DevicePasswordTextBox.Location = new System.Drawing.Point(8, 312);
      this.DevicePasswordTextBox.PasswordChar = '*';
      this.DevicePasswordTextBox.ReadOnly = true;
      this.DevicePasswordTextBox.Size = new System.Drawing.Size(155, 25);
      this.DevicePasswordTextBox.Text = "-";
      // 
      // MainMenu
      // 
      this.MainMenu.MenuItems.Add(this.CloseMenuItem);
      this.MainMenu.MenuItems.Add(this.MenuMenuItem);
      // 
      // CloseMenuItem
      // 
      this.CloseMenuItem.Text = "Schließen";
      this.CloseMenuItem.Click += new System.EventHandler(this.CloseMenuItem_Click);
      // 
      // MenuMenuItem
      // 
      this.MenuMenuItem.MenuItems.Add(this.DeviceNumberMenuItem);
      this.MenuMenuItem.MenuItems.Add(this.DevicePasswordMenuItem);
      this.MenuMenuItem.Text = "Menü";
      this.MenuMenuItem.Popup += new System.EventHandler(this.MenuMenuItem_Popup);
      // 
      // DeviceNumberMenuItem
      // 
      this.DeviceNumberMenuItem.Text = "Rufnummer";
      this.DeviceNumberMenuItem.Click += new System.EventHandler(this.DeviceNumberMenuItem_Click);
      // 
      // DevicePasswordMenuItem
      // 
      this.DevicePasswordMenuItem.Text = "Passwort";
      this.DevicePasswordMenuItem.Click += new System.EventHandler(this.DevicePasswordMenuItem_Click);
      // 
      // DevicePasswordConfirmTextBox
      // 
      this.DevicePasswordConfirmTextBox.Location = new System.Drawing.Point(8, 368);
      this.DevicePasswordConfirmTextBox.PasswordChar = '*';
      this.DevicePasswordConfirmTextBox.Size = new System.Drawing.Size(155, 25);
      this.DevicePasswordConfirmTextBox.Text = string.Empty;
      // 
      // DevicePasswordConfirmLabel
      // 
      this.DevicePasswordConfirmLabel.Location = new System.Drawing.Point(8, 344);
      this.DevicePasswordConfirmLabel.Size = new System.Drawing.Size(155, 20);
      this.DevicePasswordConfirmLabel.Text = "Bestätigen:";
      // 
      // DeviceFileNameLabel
      // 
      this.DeviceFileNameLabel.Location = new System.Drawing.Point(8, 120);
      this.DeviceFileNameLabel.Size = new System.Drawing.Size(155, 20);
      this.DeviceFileNameLabel.Text = "Datei:";
      // 
      // DeviceFileNameTextBox
      // 
      this.DeviceFileNameTextBox.Location = new System.Drawing.Point(8, 144);
      this.DeviceFileNameTextBox.ReadOnly = true;
      this.DeviceFileNameTextBox.Size = new System.Drawing.Size(155, 25);
      this.DeviceFileNameTextBox.Text = "-";
      // 
      // MainPanel
      // 
      this.MainPanel.Controls.Add(this.ProfileNameLabel);
      this.MainPanel.Controls.Add(this.ProfileNameTextBox);

      this.MainPanel.Controls.Add(this.DeviceNameLabel);
      this.MainPanel.Controls.Add(this.DeviceNameTextBox);
      this.MainPanel.Controls.Add(this.DeviceFileNameLabel);
      this.MainPanel.Controls.Add(this.DeviceFileNameTextBox);
      this.MainPanel.Controls.Add(this.DeviceNumberLabel);
      this.MainPanel.Controls.Add(this.DeviceNumberTextBox);
      this.MainPanel.Controls.Add(this.DeviceNumberTypeLabel);
      this.MainPanel.Controls.Add(this.DeviceNumberTypeComboBox);
      this.MainPanel.Controls.Add(this.DevicePasswordLabel);
      this.MainPanel.Controls.Add(this.DevicePasswordTextBox);
      this.MainPanel.Controls.Add(this.DevicePasswordConfirmLabel);
      this.MainPanel.Controls.Add(this.DevicePasswordConfirmTextBox);
      this.MainPanel.Size = new System.Drawing.Size(168, 400);
      // 
      // DeviceNumberTypeLabel
      // 
      this.DeviceNumberTypeLabel.Location = new System.Drawing.Point(8, 232);
      this.DeviceNumberTypeLabel.Size = new System.Drawing.Size(152, 22);
      this.DeviceNumberTypeLabel.Text = "Rufnummerntyp:";
      // 
      // DeviceNumberTypeComboBox
      // 
      this.DeviceNumberTypeComboBox.Enabled = false;
      this.DeviceNumberTypeComboBox.Location = new System.Drawing.Point(8, 256);
      this.DeviceNumberTypeComboBox.Size = new System.Drawing.Size(152, 26);
      // 
      // MainVerticalScrollBar
      // 
      this.MainVerticalScrollBar.Location = new System.Drawing.Point(170, 0);
      this.MainVerticalScrollBar.Maximum = 91;
      this.MainVerticalScrollBar.Size = new System.Drawing.Size(6, 400);
      // 
      // ProfileInfoForm
      // 
      this.ClientSize = new System.Drawing.Size(178, 400);
      this.Controls.Add(this.MainVerticalScrollBar);
      this.Controls.Add(this.MainPanel);
      this.Menu = this.MainMenu;
      this.Text = "Rosebud Profil";
      this.Load += new System.EventHandler(this.ProfileInfoForm_Load);
    }

    private void CloseMenuItem_Click(object sender, EventArgs e)
    {
      this.Close();
    }

    private void MenuMenuItem_Popup(object sender, EventArgs e)
    {
      // A field counts as revealed, and its item is checked, whenever its PasswordChar is anything
      // other than '*'.
      this.DeviceNumberMenuItem.Checked = this.DeviceNumberTextBox.PasswordChar != '*';
      this.DevicePasswordMenuItem.Checked = this.DevicePasswordTextBox.PasswordChar != '*';
    }

    private void DeviceNumberMenuItem_Click(object sender, EventArgs e)
    {
      if (!this.CheckPassword())
        return;
      
      // Switches between '*' and '\0', where '\0' turns masking off. Each click therefore
      // alternates between showing and hiding the number.
      Zentevo.WindowsCE.Forms.ControlUtility.SetPasswordChar(this.DeviceNumberTextBox,
        this.DeviceNumberTextBox.PasswordChar == '*' ? '\0' : '*');
    }

    private void DevicePasswordMenuItem_Click(object sender, EventArgs e)
    {
      if (!this.CheckPassword())
        return;

      Zentevo.WindowsCE.Forms.ControlUtility.SetPasswordChar(this.DevicePasswordTextBox,
        this.DevicePasswordTextBox.PasswordChar == '*' ? '\0' : '*');
    }
  }
}
