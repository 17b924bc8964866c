// Stand-in for the maker's device toolkit (ZentevoSmpTools), which can't be had: form helpers
// done with Windows Forms on the desktop.
using System.Windows.Forms;

namespace Zentevo.WindowsCE.Forms
{
	public class WaitCursor
	{
		public static void Show()
		{
			Cursor.Current = Cursors.WaitCursor;
		}

		public static void Hide()
		{
			Cursor.Current = Cursors.Default;
		}
	}

	public class Dialog
	{
		/// <summary>
		/// Shows the dialog modally over its owner.
		/// </summary>
		public static DialogResult Show(Form owner, Form dialog)
		{
			return dialog.ShowDialog(owner);
		}
	}

	public class ControlUtility
	{
		/// <summary>
		/// '\0' shows the plain text.
		/// </summary>
		public static void SetPasswordChar(TextBox box, char passwordChar)
		{
			box.PasswordChar = passwordChar;
		}
	}
}

namespace Zentevo.WindowsMobile.Forms
{
	public enum InputMode
	{
		Text,
		Number,
		Numeric = Number
	}

	public class ControlUtility
	{
		/// <summary>
		/// The Smartphone keypad's input mode; a desktop keyboard has none, so nothing changes.
		/// </summary>
		public static void SetInputMode(Control control, InputMode mode)
		{
		}
	}

	/// <summary>
	/// Moving the scroll bar scrolls the panel by the part that is taller than the form.
	/// </summary>
	public class ScrollableFormHelper
	{
		private readonly Form _form;
		private readonly Panel _panel;
		private readonly VScrollBar _scrollBar;

		public ScrollableFormHelper(Form form, Panel panel, VScrollBar scrollBar)
		{
			_form = form;
			_panel = panel;
			_scrollBar = scrollBar;
			_scrollBar.ValueChanged += ScrollBar_ValueChanged;
		}

		private void ScrollBar_ValueChanged(object sender, System.EventArgs e)
		{
			int overflow = System.Math.Max(0, _panel.Height - _form.ClientSize.Height);
			_panel.Top = -(overflow * _scrollBar.Value / _scrollBar.Maximum);
		}
	}
}

namespace Zentevo.Windows.Forms
{
	/// <summary>
	/// A combo box entry: a value shown by its name.
	/// </summary>
	public class Item
	{
		private readonly int _value;
		private readonly string _name;

		public Item(int value, string name)
		{
			_value = value;
			_name = name;
		}

		public string Name
		{
			get { return _name; }
		}

		/// <summary>
		/// Selects the box's item that holds the value.
		/// </summary>
		public static void SelectItem(ComboBox box, int value)
		{
			for (int i = 0; i < box.Items.Count; i++)
			{
				Item item = box.Items[i] as Item;
				if (item != null && item._value == value) box.SelectedIndex = i;
			}
		}
	}
}
