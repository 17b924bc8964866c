/*
 * Checks the rules under the jobs without any form. It covers how CommandParser reads a command
 * template and fills it, which templates it refuses and with what message, how CommandParameter
 * checks values, and how GpsConverter turns each coordinate notation into the others. Failures are
 * expected as CommandException with German messages, matched by their start or by a fragment.
 * Invalid coordinates are expected to give invalid results, not exceptions.
 */
using System;
using Xunit;
using Zentevo.Navigation.Gps;
using Zentevo.Rosebud.Client;

namespace Zentevo.Rosebud.Tests
{
	/// <summary>
	/// The rules the jobs rest on: command templates, parameter checks and GPS conversions.
	/// </summary>
	public class RuleTests
	{
		/// <summary>
		/// Sets the values on the first parameters in order, and each assignment runs that
		/// parameter's check, which may throw. The same array is returned.
		/// </summary>
		private static CommandParameter[] Filled(CommandParameter[] parameters, params string[] values)
		{
			for (int i = 0; i < values.Length; i++) parameters[i].Value = values[i];
			return parameters;
		}

		[Fact]
		public void ParserReadsNameTypeRangeAndValuesAndFillsThemIn()
		{
			// \{ is a literal brace. A placeholder reads {name:type.min-max:value|value|...},
			// where num gives int and txt gives string. Filled with 7 and ab, and with {pwd}
			// taking 4711, the result is 4711SET{7/ab.
			CommandParser parser = new CommandParser("{pwd}SET\\{{Zeit:num.1-9:1|2|...}/{Text:txt}", "4711");
			CommandParameter[] parameters = parser.Parse();

			Assert.Equal(2, parameters.Length);
			Assert.Equal("Zeit", parameters[0].Name);
			Assert.Equal(typeof(int), parameters[0].Type);
			Assert.Equal(1, parameters[0].Min);
			Assert.Equal(9, parameters[0].Max);
			Assert.Equal(new[] { "1", "2", "..." }, parameters[0].PossibleValues);
			Assert.Equal(typeof(string), parameters[1].Type);
			Assert.Null(parameters[1].PossibleValues);
			Assert.Equal("4711SET{7/ab", parser.GetCommand(Filled(parameters, "7", "ab")));

			// An escaped backslash is kept, escaped text inside braces is not, and the password is
			// plain text.
			parser = new CommandParser("{pwd}A\\\\B{a\\b:num}", "1{2:\\");
			Assert.Equal("1{2:\\A\\B7", parser.GetCommand(Filled(parser.Parse(), "7")));
		}

		[Theory]
		[InlineData("{a:num}{b:num", "Unerwartetes Ende: 'b'")]
		[InlineData("{a{b:num}", "Doppelt geöffneter Parameter")]
		[InlineData("\\{{a{b:num}", "Doppelt geöffneter Parameter: {b:num}")]
		[InlineData("a:b", "Parameter muss mit '{' beginnen")]
		[InlineData("{a:num:1:2}", "Parameter muss mit '}' enden")]
		[InlineData("{a:num.1.2}", "Ungültige Typ-Definition 'num.1.2' für 'a'")]
		[InlineData("{a:num.1}", "Ungültige Min/Max-Definition '1' für 'a'")]
		[InlineData("{a:num.x-2}", "Ungültige(r) Wert(e) für Min/Max-Definition 'x-2' für 'a'")]
		[InlineData("{a}", "Kein Typ für 'a' definiert")]
		[InlineData("{a:dbl}", "Unbekannter Typ 'dbl' für 'a'")]
		[InlineData("{a:num:1|x}", "Ungültiger Vorgabewert für 'a': 'x' ist keine Ganzzahl")]
		public void ParserRefusesMalformedTemplates(string template, string message)
		{
			// The parser is built without a password, since only parsing is checked here.
			CommandException ex = Assert.Throws<CommandException>(() => new CommandParser(template).Parse());

			// Only the start of the message is compared, so it may go on after that.
			Assert.StartsWith(message, ex.Message);
		}

		[Fact]
		public void GetCommandNeedsAValueForEveryParameter()
		{
			CommandParser parser = new CommandParser("A{a:num}B{b:num}");
			CommandParameter[] parameters = parser.Parse();

			// Unfilled parameters are refused. When one parameter is handed in for two
			// placeholders, the message names index 1, the second.
			Assert.Contains("hat keinen Wert", Assert.Throws<CommandException>(() => parser.GetCommand(parameters)).Message);
			Assert.Equal("Interner Fehler: Parameter 1",
				Assert.Throws<CommandException>(() => parser.GetCommand(new[] { Filled(parameters, "1")[0] })).Message);
		}

		[Fact]
		public void ParameterChecksNumbersTextLengthsAndTheValueList()
		{
			CommandParameter number = new CommandParameter("n", typeof(int), new[] { "1", "5", "20" }, 1, 10);
			number.Value = "5";
			// 20 is in the list but outside 1 to 10, so the range is checked as well as the list.
			Assert.Contains("ausserhalb Wertebereich", Assert.Throws<CommandException>(() => number.Value = "20").Message);
			Assert.Contains("keine Ganzzahl", Assert.Throws<CommandException>(() => number.Value = "fünf").Message);
			// 2 lies in range but is not in the list.
			Assert.Contains("nicht in der Vorgagewerte-Liste", Assert.Throws<CommandException>(() => number.Value = "2").Message);

			CommandParameter text = new CommandParameter("t", typeof(string), new[] { "AN", "..." }, 2, 3);
			// For text, min and max bound the length. AUS is accepted although it is not listed,
			// since the list ends in ...
			text.Value = "AUS";
			Assert.Contains("ausserhalb Längenbereich", Assert.Throws<CommandException>(() => text.Value = "A").Message);

			// The double type is refused in the constructor itself.
			Assert.Contains("Nicht unterstützer Typ",
				Assert.Throws<CommandException>(() => new CommandParameter("d", typeof(double), null)).Message);
		}

		[Fact]
		public void ConverterTurnsEachNotationIntoTheOthers()
		{
			DegreesMinutesSeconds dms = new DegreesMinutesSeconds();
			// 48°07'30" is 7.5 minutes, shown as 07, 50', and 7.5 / 60 = 0.125 degrees, shown as
			// 48, 12500°.
			dms.LatitudeDegrees = "48"; dms.LatitudeMinutes = "07"; dms.LatitudeSeconds = "30";
			// One second is 0.0167 minutes and 0.000278 degrees, shown as 00, 02' and 016, 00027°.
			dms.LongitudeDegrees = "016"; dms.LongitudeMinutes = "00"; dms.LongitudeSeconds = "01";

			DegreesDecimalMinutes ddm = GpsConverter.GetDegreesDecimalMinutes(dms);
			DecimalDegrees dd = GpsConverter.GetDecimalDegrees(dms);

			Assert.Equal("48° 07, 50'", GpsCoordinateTemplate.GetLatitudeValue(ddm));
			Assert.Equal("016° 00, 02'", GpsCoordinateTemplate.GetLongitudeValue(ddm));
			Assert.Equal("48, 12500°", GpsCoordinateTemplate.GetLatitudeValue(dd));
			Assert.Equal("016, 00027°", GpsCoordinateTemplate.GetLongitudeValue(dd));
			// Converting back from each intermediate result must give the same latitude again.
			Assert.Equal("48, 12500°", GpsCoordinateTemplate.GetLatitudeValue(GpsConverter.GetDecimalDegrees(ddm)));
			Assert.Equal("48° 07' 30\"", GpsCoordinateTemplate.GetLatitudeValue(GpsConverter.GetDegreesMinutesSeconds(ddm)));
			Assert.Equal("48° 07' 30\"", GpsCoordinateTemplate.GetLatitudeValue(GpsConverter.GetDegreesMinutesSeconds(dd)));
			Assert.Equal("48° 07, 50'", GpsCoordinateTemplate.GetLatitudeValue(GpsConverter.GetDegreesDecimalMinutes(dd)));
		}

		[Fact]
		public void ConverterGivesAnInvalidResultForInvalidInput()
		{
			DegreesMinutesSeconds dms = new DegreesMinutesSeconds();
			// A latitude of 91 degrees is invalid.
			dms.LatitudeDegrees = "91"; dms.LatitudeMinutes = "00"; dms.LatitudeSeconds = "00";
			dms.LongitudeDegrees = "016"; dms.LongitudeMinutes = "00"; dms.LongitudeSeconds = "00";
			DecimalDegrees dd = new DecimalDegrees();
			// The latitude has four decimal digits while the longitude has five, and this value is
			// expected to convert to an invalid result.
			dd.LatitudeDegrees = "48"; dd.LatitudeDecimals = "1250";
			dd.LongitudeDegrees = "016"; dd.LongitudeDecimals = "00000";

			// Invalid input yields results whose IsValid is false instead of throwing, and an
			// empty notation is invalid as well.
			Assert.False(dms.IsValid());
			Assert.False(GpsConverter.GetDecimalDegrees(dms).IsValid());
			Assert.False(GpsConverter.GetDegreesDecimalMinutes(dms).IsValid());
			Assert.False(GpsConverter.GetDegreesMinutesSeconds(dd).IsValid());
			Assert.False(GpsConverter.GetDecimalDegrees(new DegreesDecimalMinutes()).IsValid());
		}
	}
}
