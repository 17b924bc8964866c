/*
 * Shows an editable control for each command parameter inside a scrollable panel and writes the
 * edited values back on apply. The constructor builds the controls from the parameter array
 * through UiCommons and links the panel to the scroll bar. Apply passes the panel's controls and
 * the same array to UiCommons.SetValues and then closes the dialog with OK. A CommandException
 * keeps the dialog open, shows its message and focuses the control it names.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Zentevo.Rosebud.Client;
using Zentevo.WindowsMobile.Forms;

namespace Zentevo.Rosebud.UI
{
	/// <summary>
	///  Eingabefenster für Parameter
	/// </summary>
	public class InputParameterForm : System.Windows.Forms.Form
	{
		private readonly CommandParameter[] 
						_parameterList;

		private System.Windows.Forms.MainMenu MainMenu;
		private System.Windows.Forms.Panel MainPanel;
		private System.Windows.Forms.VScrollBar MainVerticalScrollBar;
		private System.Windows.Forms.MenuItem CancelMenuItem;
		private System.Windows.Forms.MenuItem ApplyMenuItem;

		#region	Konstruktoren

		/// <summary>
		/// Fenster für die Eingabe von Parametern
		/// </summary>
		public InputParameterForm(CommandParameter[] parameterList)
		{
			_parameterList = parameterList;

			// MainPanel must exist before UiCommons fills it with parameter controls.
			InitializeComponent();
			UiCommons.GetParameterControls(MainPanel, _parameterList);
			new ScrollableFormHelper(this, MainPanel, MainVerticalScrollBar);
		}

		#endregion

		private void InitializeComponent()
		{
            MainMenu = new System.Windows.Forms.MainMenu();
            CancelMenuItem = new System.Windows.Forms.MenuItem();
            ApplyMenuItem = new System.Windows.Forms.MenuItem();
            MainPanel = new System.Windows.Forms.Panel();
            MainVerticalScrollBar = new System.Windows.Forms.VScrollBar();
            // 
            // MainMenu
            // 
            this.MainMenu.MenuItems.Add(this.CancelMenuItem);
            this.MainMenu.MenuItems.Add(this.ApplyMenuItem);
            // 
            // CancelMenuItem
            // 
            CancelMenuItem.Text = "Abbrechen";
            CancelMenuItem.Click += new System.EventHandler(this.CancelMenuItem_Click);
            // 
            // ApplyMenuItem
            // 
            ApplyMenuItem.Text = "Übernehmen";
            ApplyMenuItem.Click += new System.EventHandler(this.ApplyMenuItem_Click);
            // 
            // MainPanel
            // 
            this.MainPanel.Location = new System.Drawing.Point(8, 0);
            this.MainPanel.Size = new System.Drawing.Size(152, 176);
            // 
            // MainVerticalScrollBar
            // 
            this.MainVerticalScrollBar.Location = new System.Drawing.Point(168, 0);
            this.MainVerticalScrollBar.Maximum = 91;
            this.MainVerticalScrollBar.Size = new System.Drawing.Size(6, 176);
            // 
            // InputParameterForm
            // 
            this.Controls.Add(this.MainVerticalScrollBar);
            this.Controls.Add(this.MainPanel);
            this.Menu = this.MainMenu;
            this.Text = "Rosebud Parameter";
        }

		private void CancelMenuItem_Click(object sender, System.EventArgs e)
		{
			// Setting DialogResult on a modal form closes it.
			this.DialogResult = DialogResult.Cancel;
		}

		private void ApplyMenuItem_Click(object sender, System.EventArgs e)
		{
			try
			{
				UiCommons.SetValues(MainPanel.Controls, _parameterList);
				// Reached only when SetValues throws nothing, so a failed input never closes the
				// dialog with OK.
				this.DialogResult = DialogResult.OK;
			}
			catch(CommandException ex)
			{
				MessageBox.Show(ex.Message, "Fehler", MessageBoxButtons.OK, 
					MessageBoxIcon.Error,
					MessageBoxDefaultButton.Button1);

				// The exception may name no control, in which case focus stays where it was.
				if(ex.ErrorControl != null)
					ex.ErrorControl.Focus();
            }
        }
    }
}
