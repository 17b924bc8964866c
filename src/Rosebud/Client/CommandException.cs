/*
 * Exception for invalid command templates or values, optionally naming the input control that
 * caused it.
 */
using System;
using System.Windows.Forms;

namespace Zentevo.Rosebud.Client
{
	public class CommandException : Exception
	{
		private Control _errorControl;
		
		public CommandException(string message) : base(message)
		{
			
		}

		/// <summary>
		/// UiCommons.SetValues sets this to the text box whose value failed validation.
		/// </summary>
		public Control ErrorControl
		{
			get { return _errorControl; }
			set { _errorControl = value; }
		}
	}
}
