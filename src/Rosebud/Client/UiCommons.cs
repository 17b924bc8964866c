/*
 * WinForms helpers that build and read a parameter input panel. GetParameterControls adds one
 * label and one text box per CommandParameter, stacks them vertically and grows the panel to fit.
 * SetValues later copies the text boxes back into the parameters in the same order, skipping
 * labels. A validation failure is rethrown with ErrorControl set to the text box that caused it.
 */
using System;
using System.Windows.Forms;
using Zentevo.Windows.Forms;
using Zentevo.WindowsMobile.Forms;

namespace Zentevo.Rosebud.Client
{
	public class UiCommons
	{
		public static void InitializeDeviceNumberTypeComboBox(ComboBox deviceNumberTypeComboBox)
		{
			Item[] items = new Item[]
			{
				new Item(0, "Unknown"),
				new Item(1, "International"),
				new Item(2, "National"),
				new Item(3, "Networkspecific"),
				new Item(4, "Subscriber"),
				new Item(5, "Alphanumeric"),
				new Item(6, "Abbreviated")
			};

			deviceNumberTypeComboBox.DisplayMember = "Name";
			// DisplayMember is set before DataSource so the items show their Name when bound.
			deviceNumberTypeComboBox.DataSource = items;
		}

		public static void GetParameterControls(Panel parent, CommandParameter[] parameterList)
		{
			int top = 0;

			foreach (CommandParameter parameter in parameterList)
			{
				Label parameterLabel = GetParameterLabelControl(parent, top, parameter);
				Control parameterValue = GetParameterValueControl(parent, parameterLabel, top, parameter);

				// Each row is label height, 2 px gap, text box height, then 4 px before the next
				// row. Example: a 20 px label and a 22 px box move top by 48.
				top += parameterLabel.Height + 2 + parameterValue.Height + 2 + 2;
				parent.Height = top;
			}

			// Controls[1] is the first text box only if the panel started empty, since each label
			// is added before its box.
			if (parameterList.Length > 0)
				parent.Controls[1].Focus();
		}

		public static void SetValues(Control.ControlCollection controlCollection, CommandParameter[] parameterList)
		{
			int index = 0;

			foreach (Control control in controlCollection)
			{
				if (control is Label)
					continue;

				try
				{
					// index counts text boxes only, so they must appear in parameterList order.
					parameterList[index].Value = control.Text;
				}
				catch (CommandException ex)
				{
					ex.ErrorControl = control;
					// A bare throw rethrows the same exception with its stack intact.
					throw;
				}

				++index;
			}
		}

		private static Label GetParameterLabelControl(Control parent, int top, CommandParameter parameter)
		{
			Label parameterLabel = new Label();
			parameterLabel.Parent = parent;
			parameterLabel.Text = parameter.Name + ":";
			parameterLabel.Top = top;
			parameterLabel.Width = parent.Width;

			return parameterLabel;
		}

		private static Control GetParameterValueControl(Control parent, Label label, int top, CommandParameter parameter)
		{
			TextBox parameterTextBox = new TextBox();
			parameterTextBox.Parent = parent;
			parameterTextBox.Text = string.Empty;
			// The text box sits 2 px below its label, matching the spacing used in
			// GetParameterControls.
			parameterTextBox.Top = top + label.Height + 2;
			parameterTextBox.Width = parent.Width;

			// Types other than int and string keep the text box's default input mode.
			if (parameter.Type == typeof(int))
				ControlUtility.SetInputMode(parameterTextBox, InputMode.Numeric);
			else if (parameter.Type == typeof(string))
				ControlUtility.SetInputMode(parameterTextBox, InputMode.Text);

			return parameterTextBox;
		}
	}
}
