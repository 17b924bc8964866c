/*
 * Describes one parameter of a command template and validates it on construction and on every
 * Value assignment. Test picks the check by type: strings are checked by length against Min/Max,
 * and integers are checked by parse and by range. For int parameters the possible-values list must
 * itself hold integers. After the type check the value must equal one list entry, or the list must
 * contain the "..." placeholder. Any failure throws CommandException.
 */
using System;
using System.Windows.Forms;

namespace Zentevo.Rosebud.Client
{
	public class CommandParameter
	{
		/// <summary>
		/// A list entry equal to this accepts any value and is skipped when the list is checked for
		/// integers.
		/// </summary>
		private const string ValuePlaceHolder = "...";

		private readonly string _name;
		private readonly Type _type;
		private readonly string[] _possibleValues;
		private readonly int _min;
		private readonly int _max;
		private string _value;
		
		/// <summary>
		/// The chained constructor runs Test before min and max are assigned, but no value exists
		/// yet, so no range is checked at that point.
		/// </summary>
		public CommandParameter(string name, Type type, string[] possibleValues, int min, int max) : this(name, type, possibleValues)
		{
			_min = min;
			_max = max;
		}

		public CommandParameter(string name, Type type, string[] possibleValues)
		{
			_name = name;
			_type = type;
			_possibleValues = possibleValues;
			// Only the exact pair -1/-1 means "no range"; see TestMinMax.
			_min = _max = -1;

			// At construction _value is null, so only the type and the possible-values list are
			// checked.
			Test();
		}

		public string Name
		{
			get { return _name; }
		}

		public Type Type
		{
			get { return _type; }
		}

		public int Min
		{
			get { return _min; }
		}

		public int Max
		{
			get { return _max; }
		}

		public string[] PossibleValues
		{
			get { return _possibleValues; }
		}

		public string Value
		{
			get { return _value; }
			set
			{
				_value = value;
				Test();
			}
		}

		private static bool TestInteger(string theValue)
		{
			try
			{
				Convert.ToInt32(theValue);
                return true;
			}
			catch (FormatException)
			{
			    return false;
			}
			catch (OverflowException)
			{
				return false;
			}
		}

		private static bool TestIntegers(string[] theValues, out string wrongValue)
		{
			foreach (string value in theValues)
			{
				if (value == ValuePlaceHolder)
					continue;

				if (!TestInteger(value))
				{
					wrongValue = value;
					return false;
				}
			}

            wrongValue = null;
			return true;
		}

		private void TestValueExistsInPossibleValues()
		{
			// A null list allows any value; a null value has not been set yet and passes.
			if (_possibleValues == null || _value == null)
				return;

			bool valueFound = false;

			foreach (string possibleValue in _possibleValues)
			{
				if (possibleValue == _value || possibleValue == ValuePlaceHolder)
				{
					valueFound = true;
					break;
				}
			}

			if (!valueFound)
				throw new CommandException(string.Format("Ungültiger Wert für '{0}': '{1}' nicht in der Vorgagewerte-Liste", _name, _value));
		}

		private void Test()
		{
			if (_type == typeof(string))
				TestString();
			else if (_type == typeof(int))
				TestInteger();
			else
				throw new CommandException(string.Format("Nicht unterstützer Typ: {0}", _type));
			
			TestValueExistsInPossibleValues();
		}

		private void TestString()
		{
			// Example: with range 2-4, "abcde" has length 5 and throws, while "abc" passes.
			if (_value != null && !TestMinMax(_value.Length))
				throw new CommandException(string.Format("'{0}' ausserhalb Längenbereich: {1}-{2} (ist '{3}', Länge {4})", _name, _min, _max, _value, _value.Length));
		}

		private void TestInteger()
		{
			if (_value != null)
			{
				if (!TestInteger(_value))
					throw new CommandException(string.Format("Ungültiger Wert für '{0}': '{1}' ist keine Ganzzahl", _name, _value));

				// Example: with range 1-10, "12" parses but throws here.
				if (!TestMinMax(Convert.ToInt32(_value)))
					throw new CommandException(string.Format("'{0}' ausserhalb Wertebereich: {1}-{2} (ist '{3}')", _name, _min, _max, _value));
			}

			string wrongValue;

			// The list is rechecked on every Test call, even when no value is set.
			if (_possibleValues != null && !TestIntegers(_possibleValues, out wrongValue))
				throw new CommandException(string.Format("Ungültiger Vorgabewert für '{0}': '{1}' ist keine Ganzzahl", _name, wrongValue));
		}

		private bool TestMinMax(int theValue)
		{
			// Example: min -1 with max 5 is still a real range covering -1..5; only both bounds at
			// -1 disable the check.
			if (_min == -1 && _max == -1) return true;

			return theValue >= _min && theValue <= _max;
		}
	}
}
