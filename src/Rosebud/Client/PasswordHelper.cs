/*
 * Collects a fixed-length numeric PIN digit by digit and mirrors it as stars in a label or other
 * control. The display shows Empty ("-") when nothing is entered. AddNumber replaces that with one
 * star per digit. When the last digit arrives, it optionally sets the form's DialogResult to OK
 * and closes the form, then shows a waiting text and sets Finished. Back removes the last digit
 * and star, first restoring the full star row if the waiting text was showing.
 */
using System.Text;
using System.Windows.Forms;

namespace Zentevo.Rosebud.Client
{
	public class PasswordHelper
	{
		private readonly int _length;
		private bool _finished;
		private string _password = string.Empty;

		public PasswordHelper(int length)
		{
			_length = length;
		}

		public static string Empty
		{
			// AddNumberPrivate and Back compare the control text against this.
			get { return "-"; }
		}
		
		public string Stars
		{
			get
			{
				// Example: length 4 gives "****", the display of a complete PIN.
				StringBuilder stars = new StringBuilder(_length);
				
				for (int i = 0; i < _length; i++)
					stars.Append('*');
				
				return stars.ToString();
			}
		}

		public string Password
		{
			get { return _password; }
		}

		public bool Finished
		{
			get { return _finished; }
		}
		
		public void AddNumber(Label label, int number)
		{
			AddNumberPrivate(null, label, number);
		}
		
		public void AddNumber(Form form, Label label, int number)
		{
			AddNumberPrivate(form, label, number);
		}

		public void Back(Label label)
		{
			// Assumes the label shows exactly one star per entered digit; after the last digit it
			// shows the waiting text, which turns back into stars.
			if (_password.Length == 0)
				return;
			
			// Example: a finished 4-digit entry shows the waiting text, which becomes "****" and
			// then "***" after the removal below.
			if (_finished)
				label.Text = Stars;
			
			_finished = false;
			_password = _password.Remove(_password.Length - 1, 1);
			label.Text = label.Text.Remove(label.Text.Length - 1, 1);
			
			if (label.Text == string.Empty)
				label.Text = Empty;
		}

		private void AddNumberPrivate(Form form, Control control, int number)
		{
			// Digits beyond the set length are ignored.
			if (_password.Length == _length)
				return;
			
			_finished = false;
			
			// The dash is cleared before the first star is appended.
			if (control.Text == Empty)
				control.Text = string.Empty;
	
			_password += number.ToString();

			control.Text += "*";
			
			if (_password.Length == _length)
			{
				if (form != null)
				{
					form.DialogResult = DialogResult.OK;
					form.Close();
				}
				
				control.Text = "Bitte warten ...";
				// Refresh repaints at once instead of waiting for the message loop.
				control.Refresh();
				_finished = true;
			}
		}
	}
}
