/*
 * Builds display strings for latitude and longitude in three notations: blank templates whose
 * digit slots are dashes, and filled values formatted from a coordinate object. Template getters
 * choose a pattern by coordinate type, and longitude patterns carry three degree slots where
 * latitude has two. Value overloads choose the notation by the argument's type.
 */
namespace Zentevo.Navigation.Gps
{
	public class GpsCoordinateTemplate
	{
		/// <summary>
		/// The template literals below spell out '-' directly rather than reading this property.
		/// </summary>
		public static char Placeholder
		{
			get { return '-'; }
		}

		public static string GetLatitudeTemplate(GpsCoordinateType gpsCoordinateType)
		{
			switch (gpsCoordinateType)
			{
				case GpsCoordinateType.A:
					return "--° --' --\"";
				case GpsCoordinateType.B:
					return "--° --, --'";
				case GpsCoordinateType.C:
					return @"--, -----°";
				// Unlisted types give an empty template rather than an exception.
				default:
					return string.Empty;
			}
		}

		public static string GetLongitudeTemplate(GpsCoordinateType gpsCoordinateType)
		{
			switch (gpsCoordinateType)
			{
				case GpsCoordinateType.A:
					return "---° --' --\"";
				case GpsCoordinateType.B:
					return "---° --, --'";
				case GpsCoordinateType.C:
					return @"---, -----°";
				default:
					return string.Empty;
			}
		}

		public static string GetLatitudeValue(DegreesMinutesSeconds degreesMinutesSeconds)
		{
			// Fields use default formatting with no padding, so a value can be shorter than its
			// template.
			return string.Format(@"{0}° {1}' {2}""",
				degreesMinutesSeconds.LatitudeDegrees,
				degreesMinutesSeconds.LatitudeMinutes,
				degreesMinutesSeconds.LatitudeSeconds);
		}

		public static string GetLongitudeValue(DegreesMinutesSeconds degreesMinutesSeconds)
		{
			return string.Format(@"{0}° {1}' {2}""",
				degreesMinutesSeconds.LongitudeDegrees,
				degreesMinutesSeconds.LongitudeMinutes,
				degreesMinutesSeconds.LongitudeSeconds);
		}

		public static string GetLatitudeValue(DegreesDecimalMinutes degreesDecimalMinutes)
		{
			// The comma here is literal text, not a culture-dependent decimal separator.
			return string.Format(@"{0}° {1}, {2}'",
				degreesDecimalMinutes.LatitudeDegrees,
				degreesDecimalMinutes.LatitudeMinutes,
				degreesDecimalMinutes.LatitudeHMinutes);
		}

		public static string GetLongitudeValue(DegreesDecimalMinutes degreesDecimalMinutes)
		{
			return string.Format(@"{0}° {1}, {2}'",
				degreesDecimalMinutes.LongitudeDegrees,
				degreesDecimalMinutes.LongitudeMinutes,
				degreesDecimalMinutes.LongitudeHMinutes);
		}

		public static string GetLatitudeValue(DecimalDegrees decimalDegrees)
		{
			return string.Format(@"{0}, {1}°",
				decimalDegrees.LatitudeDegrees,
				decimalDegrees.LatitudeDecimals);
		}

		public static string GetLongitudeValue(DecimalDegrees decimalDegrees)
		{
			return string.Format(@"{0}, {1}°",
				decimalDegrees.LongitudeDegrees,
				decimalDegrees.LongitudeDecimals);
		}
	}
}
