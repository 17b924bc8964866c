/*
 * Converts a coordinate between three string-based forms in both directions: decimal degrees with
 * five decimal digits, degrees with minutes and hundredths of a minute, and degrees, minutes and
 * seconds. Degree fields are copied unchanged. Only the part below one degree is recomputed in
 * double arithmetic and written back as fixed-width digit strings. Each method checks its input
 * with IsValid first. On failure it returns a new result whose '?' placeholders also fail IsValid.
 * Parsing and formatting follow the current culture, and DecimalSeparator lets the fixed digit
 * strings be read as fractions under that culture.
 */
namespace Zentevo.Navigation.Gps
{
  using System;

  public class GpsConverter
  {
    /// <summary>
    /// Formats 1.23 with the current culture and uses '.' if the output contains it; any other
    /// culture is taken to use ','.
    /// </summary>
    private static char DecimalSeparator
    {
      get
      {
        var text = Convert.ToString(1.23);
        return text.IndexOf('.') != -1 ? '.' : ',';
      }
    }

    public static DegreesDecimalMinutes GetDegreesDecimalMinutes(DecimalDegrees decimalDegrees)
    {
      var result = new DegreesDecimalMinutes();

      // An invalid input yields the untouched new result, so callers can detect the failure with
      // result.IsValid().
      if (!decimalDegrees.IsValid())
        return result;

      result.LatitudeDegrees = decimalDegrees.LatitudeDegrees;
      // Parses the 5 digits as a fraction and turns it into minutes, rounded to hundredths, e.g.
      // 0.12345 × 60 = 7.407, shown as "07.41"; at most 59.99, so minutes never reach 60.
      var number = Math.Min(Math.Round(ToDouble("0" + DecimalSeparator + decimalDegrees.LatitudeDecimals) * 6000.0, MidpointRounding.AwayFromZero), 5999.0) / 100.0;
      var text = number.ToString("00.00");
      // The "00.00" format always gives five characters with the separator at index 2. Minutes are
      // therefore characters 0–1 and hundredths are characters 3–4, whichever separator the
      // culture uses.
      result.LatitudeMinutes = text.Substring(0, 2);
      result.LatitudeHMinutes = text.Substring(3, 2);

      result.LongitudeDegrees = decimalDegrees.LongitudeDegrees;
      number = Math.Min(Math.Round(ToDouble("0" + DecimalSeparator + decimalDegrees.LongitudeDecimals) * 6000.0, MidpointRounding.AwayFromZero), 5999.0) / 100.0;
      text = number.ToString("00.00");
      result.LongitudeMinutes = text.Substring(0, 2);
      result.LongitudeHMinutes = text.Substring(3, 2);

      return result;
    }

    public static DegreesMinutesSeconds GetDegreesMinutesSeconds(DecimalDegrees decimalDegrees)
    {
      var result = new DegreesMinutesSeconds();

      if (!decimalDegrees.IsValid())
        return result;

      result.LatitudeDegrees = decimalDegrees.LatitudeDegrees;
      // Minutes rounded to whole seconds, at most 59' 59", e.g. 0.12345 × 60 = 7.407' gives 7' and
      // round(24.42) = 24".
      var number = Math.Min(Math.Round(ToDouble("0" + DecimalSeparator + decimalDegrees.LatitudeDecimals) * 3600.0, MidpointRounding.AwayFromZero), 3599.0) / 60.0;
      result.LatitudeMinutes = Convert.ToInt32(Math.Floor(number)).ToString("d2");
      // The number is a whole count of seconds divided by 60, so its fraction times 60 is close to
      // a whole number, and Convert.ToInt32 rounds it. For example, 444 / 60 = 7.4 gives 7' and
      // 0.4 × 60 = 24".
      result.LatitudeSeconds = Convert.ToInt32((number - Math.Floor(number)) * 60.0).ToString("d2");

      result.LongitudeDegrees = decimalDegrees.LongitudeDegrees;
      number = Math.Min(Math.Round(ToDouble("0" + DecimalSeparator + decimalDegrees.LongitudeDecimals) * 3600.0, MidpointRounding.AwayFromZero), 3599.0) / 60.0;
      result.LongitudeMinutes = Convert.ToInt32(Math.Floor(number)).ToString("d2");
      result.LongitudeSeconds = Convert.ToInt32((number - Math.Floor(number)) * 60.0).ToString("d2");

      return result;
    }

    public static DegreesDecimalMinutes GetDegreesDecimalMinutes(DegreesMinutesSeconds degreesMinutesSeconds)
    {
      var result = new DegreesDecimalMinutes();

      if (!degreesMinutesSeconds.IsValid())
        return result;

      result.LatitudeDegrees = degreesMinutesSeconds.LatitudeDegrees;
      result.LatitudeMinutes = degreesMinutesSeconds.LatitudeMinutes;
      // Seconds become hundredths of a minute, for example 30" → 30 / 60 × 100 = 50. The largest
      // valid value, 59", gives 98.33 → "98", so the result always fits two digits.
      result.LatitudeHMinutes = Convert.ToInt32(Math.Round(((ToDouble(degreesMinutesSeconds.LatitudeSeconds)/60.0)*100.0), 0)).ToString("d2");

      result.LongitudeDegrees = degreesMinutesSeconds.LongitudeDegrees;
      result.LongitudeMinutes = degreesMinutesSeconds.LongitudeMinutes;
      result.LongitudeHMinutes = Convert.ToInt32(Math.Round(((ToDouble(degreesMinutesSeconds.LongitudeSeconds)/60.0)*100.0), 0)).ToString("d2");

      return result;
    }

    public static DegreesMinutesSeconds GetDegreesMinutesSeconds(DegreesDecimalMinutes degreesDecimalMinutes)
    {
      var result = new DegreesMinutesSeconds();

      if (!degreesDecimalMinutes.IsValid())
        return result;

      result.LatitudeDegrees = degreesDecimalMinutes.LatitudeDegrees;
      result.LatitudeMinutes = degreesDecimalMinutes.LatitudeMinutes;
      // Hundredths become seconds, for example 50 → 0.5 × 60 = 30". The largest value, 99, gives
      // 59.4 → "59", which stays within the 0–59 range that IsValid accepts.
      result.LatitudeSeconds = Convert.ToInt32(Math.Round(((ToDouble(degreesDecimalMinutes.LatitudeHMinutes)/100.0)*60.0), 0)).ToString("d2");

      result.LongitudeDegrees = degreesDecimalMinutes.LongitudeDegrees;
      result.LongitudeMinutes = degreesDecimalMinutes.LongitudeMinutes;
      result.LongitudeSeconds = Convert.ToInt32(Math.Round(((ToDouble(degreesDecimalMinutes.LongitudeHMinutes)/100.0)*60.0), 0)).ToString("d2");

      return result;
    }

    public static DecimalDegrees GetDecimalDegrees(DegreesMinutesSeconds degreesMinutesSeconds)
    {
      var result = new DecimalDegrees();

      if (!degreesMinutesSeconds.IsValid())
        return result;

      result.LatitudeDegrees = degreesMinutesSeconds.LatitudeDegrees;
      // Valid minutes and seconds give at most 59' 59" ≈ 0.99972°, so the sum is always below one
      // degree. For example, 7' 24" → 24 / 3600 + 7 / 60 = 0.12333….
      var number = (ToDouble(degreesMinutesSeconds.LatitudeSeconds) / 60.0 / 60.0) + (ToDouble(degreesMinutesSeconds.LatitudeMinutes) / 60.0);
      // Removes the leading "0" plus separator and pads with five zeros so at least five digits
      // remain. For example, 0.12333… gives "12333", 30' = 0.5 gives "5" + "00000" → "50000", and
      // zero formats as "0", giving "00000".
      var text = number.ToString().Replace("0" + DecimalSeparator, string.Empty) + "00000";
      result.LatitudeDecimals = text.Substring(0, 5);

      result.LongitudeDegrees = degreesMinutesSeconds.LongitudeDegrees;
      number = (ToDouble(degreesMinutesSeconds.LongitudeSeconds)/60.0/60.0) + (ToDouble(degreesMinutesSeconds.LongitudeMinutes)/60.0);
      text = number.ToString().Replace("0" + DecimalSeparator, string.Empty) + "00000";
      result.LongitudeDecimals = text.Substring(0, 5);

      return result;
    }

    public static DecimalDegrees GetDecimalDegrees(DegreesDecimalMinutes degreesDecimalMinutes)
    {
      var result = new DecimalDegrees();

      if (!degreesDecimalMinutes.IsValid())
        return result;

      result.LatitudeDegrees = degreesDecimalMinutes.LatitudeDegrees;
      // Hundredths and minutes are both scaled to degrees, for example 7.41' → 41 / 6000 + 7 / 60
      // = 0.1235, which becomes "12350" after the step below.
      var number = (ToDouble(degreesDecimalMinutes.LatitudeHMinutes)/60.0/100.0) + (ToDouble(degreesDecimalMinutes.LatitudeMinutes)/60.0);
      var text = number.ToString().Replace("0" + DecimalSeparator, string.Empty) + "00000";
      result.LatitudeDecimals = text.Substring(0, 5);

      result.LongitudeDegrees = degreesDecimalMinutes.LongitudeDegrees;
      number = (ToDouble(degreesDecimalMinutes.LongitudeHMinutes)/60.0/100.0) + (ToDouble(degreesDecimalMinutes.LongitudeMinutes)/60.0);
      text = number.ToString().Replace("0" + DecimalSeparator, string.Empty) + "00000";
      result.LongitudeDecimals = text.Substring(0, 5);

      return result;
    }
    
    /// <summary>
    /// Uses the current culture, which is why the callers build their strings with
    /// DecimalSeparator.
    /// </summary>
    private static double ToDouble(string text)
    {
      return Convert.ToDouble(text);
    }
  }
}
