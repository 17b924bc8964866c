/*
 * Parses a command template in which parameters appear as {name:type:values}, and later rebuilds
 * the concrete command from the filled-in parameters. Both passes first replace {pwd} with the
 * escaped password, and a backslash makes the next character literal. Parse walks the template as
 * a state machine over Part, collecting name, type and values between colons, and creates a
 * CommandParameter at each closing brace. GetCommand turns each braced section into a numbered
 * {0}, {1}… placeholder and substitutes the values in the same order. The two passes share
 * _escaped, and each resets it before starting.
 */
using System;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;

namespace Zentevo.Rosebud.Client
{
	public class CommandParser
	{
		private readonly string _command;
		private readonly string _password;
		
		/// <summary>
		/// Escape state of the current pass; each pass over the template starts unescaped.
		/// </summary>
		private bool _escaped;

		public CommandParser(string command, string password) : this(command)
		{
			_password = password;
		}
		
		public CommandParser(string command)
		{
			_command = command;
		}
		
		private enum Part
		{
			Unspecified,
			Name,
			Type,
			Values,
			End
		}
		
		public CommandParameter[] Parse()
		{
			ArrayList parameters = new ArrayList();
		    int index = 0;
			Part part = Part.Unspecified;
			StringBuilder nameBuilder = new StringBuilder();
			StringBuilder typeBuilder = new StringBuilder();
			StringBuilder valuesBuilder = new StringBuilder();
			
			string commandWithPassword = GetCommandWithPassword();
			_escaped = false;
			
			foreach (char character in commandWithPassword)
			{
				// In Parse an escaped character and its backslash are skipped, never reaching any
				// builder.
				if (Escaped(character))
				{
					index++;
					continue;
				}
				
				if (character == '{')
				{
                    // A second '{' before the matching '}' throws, quoting the rest of the
                    // template from here.
                    if (part != Part.Unspecified)
				        throw new CommandException(string.Format("Doppelt geöffneter Parameter: {0}", GetRemainingCommandPart(commandWithPassword, index)));
					
					part = Part.Name;
				}
				else if (character == '}')
				{
					// A '}' with no open parameter, or one without a type section, reaches here
					// with an empty type, and GetType throws.
					string name = GetName(nameBuilder);
					int min, max;
					Type type = GetType(typeBuilder, name, out min, out max);
					// Example: "{Count:num.1-9:1|2|...}" gives name "Count", int with range 1..9,
					// and values "1", "2", "...".
					string[] possibleValues = GetPossibleValues(valuesBuilder);
					
					CommandParameter parameter = new CommandParameter(name, type, possibleValues, min, max);
					parameters.Add(parameter);
					
					// The builders are cleared so the next parameter starts empty.
					nameBuilder.Length = typeBuilder.Length = valuesBuilder.Length = 0;
					part = Part.Unspecified;
				}
				else if (character == ':')
					part = GetNextPart(part);
				else if (part == Part.Name)
					nameBuilder.Append(character);
				else if (part == Part.Type)
					typeBuilder.Append(character);
				else if (part == Part.Values)
					valuesBuilder.Append(character);

    			// Counts every character, escaped ones too, so it stays the position in the command.
    			index++;
			}

            // The template ended inside an unclosed parameter.
            if (part != Part.Unspecified)
				throw new CommandException(string.Format("Unerwartetes Ende: '{0}'", nameBuilder));

			return (CommandParameter[])parameters.ToArray(typeof(CommandParameter));
		}

		/// <summary>
		/// Parameters must be in the order Parse returned them, because the n-th one replaces
		/// "{n}". Example: "set {A:num} {B:txt}" becomes "set {0} {1}", and then the two values are
		/// inserted.
		/// </summary>
		public string GetCommand(CommandParameter[] parameters)
		{
			int index = 0;
			StringBuilder command = GetCommandWithCSharpPlaceHolders();

			foreach (CommandParameter parameter in parameters)
			{
				if (parameter.Value == null)
					throw new CommandException(string.Format("Fehler: Parameter '{0}' hat keinen Wert", parameter.Name));
					
				string indexWithOpenCurlyBrackets = "{" + index + "}";
				command.Replace(indexWithOpenCurlyBrackets, parameter.Value);

				index++;
			}

			string theCommand = command.ToString();

			// A leftover "{n}", where n is the number of parameters passed, means the template has
			// more placeholders than parameters were given.
			if (theCommand.IndexOf("{" + index + "}") != -1)
				throw new CommandException(string.Format("Interner Fehler: Parameter {0}", index));

			return theCommand;
		}

		private static bool IsNumber(string theValue)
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
		
		/// <summary>
		/// Outside braces a colon throws here; a colon after the values section also throws, so a
		/// parameter has at most two colons.
		/// </summary>
		private static Part GetNextPart(Part part)
		{
			if (part == Part.Unspecified)
				throw new CommandException("Parameter muss mit '{' beginnen");
			else if (part == Part.Name)
				return Part.Type;
			else if (part == Part.Type)
				return Part.Values;
			else 
			{
				if (part == Part.Values)
					throw new CommandException("Parameter muss mit '}' enden");

				return Part.End;
			}
		}

		private static string GetName(StringBuilder nameBuilder)
		{
			return nameBuilder.ToString().Trim();
		}

		private static Type GetType(StringBuilder typeBuilder, string name, out int min, out int max)
		{
			string type = typeBuilder.ToString().Trim();
			min = max = -1;
			
			// The dot must come after at least one character, so ".1-9" is not read as a range and
			// fails later as an unknown type.
			if (type.IndexOf('.') > 0)
			{
				string[] typeSplit = type.Split('.');

				if (typeSplit.Length != 2)
					throw new CommandException(string.Format("Ungültige Typ-Definition '{0}' für '{1}'", type, name));
					
				type = typeSplit[0];
				// Splitting on '-' leaves no way to write a negative bound: "num.-1-5" yields
				// three parts and throws.
				string[] range = typeSplit[1].Split('-');

				if (range.Length != 2)
					throw new CommandException(string.Format("Ungültige Min/Max-Definition '{0}' für '{1}'", typeSplit[1], name));
					
				if (!IsNumber(range[0]) || !IsNumber(range[1]))
					throw new CommandException(string.Format("Ungültige(r) Wert(e) für Min/Max-Definition '{0}' für '{1}'", typeSplit[1], name));

				min = Convert.ToInt32(range[0]);
				max = Convert.ToInt32(range[1]);
			}
				
			if (type == string.Empty)
				throw new CommandException(string.Format("Kein Typ für '{0}' definiert", name));
			else if (type == "num")
				return typeof(int);
			else if (type == "txt")
				return typeof(string);
			else
				throw new CommandException(string.Format("Unbekannter Typ '{0}' für '{1}'", type, name));
		}

		private static string[] GetPossibleValues(StringBuilder valuesBuilder)
		{
			string possibleValues = valuesBuilder.ToString().Trim();

			// Null tells CommandParameter that any value is allowed.
			if (possibleValues == string.Empty)
				return null;
			else
				return possibleValues.Split('|');
		}

		private string GetCommandWithPassword()
		{
			// Backslashes, braces and colons in the password are escaped, so they stay plain text.
			return _command.Replace("{pwd}", Regex.Replace(_password ?? string.Empty, @"[\\{}:]", @"\$0"));
		}
		
		private bool Escaped(char character)
		{
			if (_escaped)
			{
				_escaped = false;
				return true;
			}
			else if (character == '\\')
			{
				_escaped = true;
				return true;
			}
			
			return false;
		}

		private static string GetRemainingCommandPart(string command, int startIndex)
		{
			return command.Substring(startIndex, command.Length - startIndex);
		}

		/// <summary>
		/// Numbers placeholders in the order of closing braces, matching Parse. Text inside braces
		/// is dropped. Outside braces the escaping backslash is dropped and the escaped character
		/// is copied, so "a\{b {X:txt}" becomes "a{b {0}".
		/// </summary>
		private StringBuilder GetCommandWithCSharpPlaceHolders()
		{
			StringBuilder commandWithCSharpPlaceHolders = new StringBuilder(_command.Length);
			string commandWithPassword = GetCommandWithPassword();
			bool insidePlaceHolder = false;
			int parameterNumber = 0;
			_escaped = false;

			foreach (char character in commandWithPassword)
			{
				if (Escaped(character))
				{
					// Escaped() leaves the flag set for the backslash itself and clears it for the
					// character it escapes, which is copied unless it stands inside braces.
					if (!_escaped && !insidePlaceHolder)
						commandWithCSharpPlaceHolders.Append(character);
				}
				else if (character == '{')
					insidePlaceHolder = true;
				else if (character == '}')
				{
					commandWithCSharpPlaceHolders.Append('{');
					commandWithCSharpPlaceHolders.Append(parameterNumber.ToString());
					commandWithCSharpPlaceHolders.Append('}');
					
					insidePlaceHolder = false;
					++parameterNumber;
				}
				else if (!insidePlaceHolder)
					commandWithCSharpPlaceHolders.Append(character);
			}
			return commandWithCSharpPlaceHolders;
		}
	}
}
