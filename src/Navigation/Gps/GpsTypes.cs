/*
 * Defines three coordinate forms, each a set of public fixed-width digit strings. Every field
 * starts as a '?' placeholder, so a new or unfilled object fails IsValid. GpsConverter calls
 * IsValid before reading any field.
 */
namespace Zentevo.Navigation.Gps
{
  public class DecimalDegrees : GpsCoordinateBase
  {
    public string LatitudeDegrees = "??";
    public string LatitudeDecimals = "?????";
    public string LongitudeDegrees = "???";
    public string LongitudeDecimals = "?????";

    public bool IsValid()
    {
      // Widths include leading zeros: latitude 5° must be "05" and longitude 5° must be "005".
      // Degrees may reach 90 and 180, and each field is checked on its own.
      return IsGpsNumberOk(this.LatitudeDegrees, 2, 90) &&
             IsGpsNumberOk(this.LatitudeDecimals, 5, 99999) &&
             IsGpsNumberOk(this.LongitudeDegrees, 3, 180) &&
             IsGpsNumberOk(this.LongitudeDecimals, 5, 99999);
    }
  }

  public class DegreesDecimalMinutes : GpsCoordinateBase
  {
    public string LatitudeDegrees = "??";
    public string LatitudeMinutes = "??";
    public string LatitudeHMinutes = "??";
    public string LongitudeDegrees = "???";
    public string LongitudeMinutes = "??";
    public string LongitudeHMinutes = "??";

    public bool IsValid()
    {
      // Minutes must be 00–59, and hundredths of a minute may be 00–99.
      return IsGpsNumberOk(this.LatitudeDegrees, 2, 90) &&
             IsGpsNumberOk(this.LatitudeMinutes, 2, 59) &&
             IsGpsNumberOk(this.LatitudeHMinutes, 2, 99) &&
             IsGpsNumberOk(this.LongitudeDegrees, 3, 180) &&
             IsGpsNumberOk(this.LongitudeMinutes, 2, 59) &&
             IsGpsNumberOk(this.LongitudeHMinutes, 2, 99);
    }
  }

  public class DegreesMinutesSeconds : GpsCoordinateBase
  {
    public string LatitudeDegrees = "??";
    public string LatitudeMinutes = "??";
    public string LatitudeSeconds = "??";
    public string LongitudeDegrees = "???";
    public string LongitudeMinutes = "??";
    public string LongitudeSeconds = "??";

    public bool IsValid()
    {
      // Minutes and seconds must each be 00–59.
      return IsGpsNumberOk(this.LatitudeDegrees, 2, 90) &&
             IsGpsNumberOk(this.LatitudeMinutes, 2, 59) &&
             IsGpsNumberOk(this.LatitudeSeconds, 2, 59) &&
             IsGpsNumberOk(this.LongitudeDegrees, 3, 180) &&
             IsGpsNumberOk(this.LongitudeMinutes, 2, 59) &&
             IsGpsNumberOk(this.LongitudeSeconds, 2, 59);
    }
  }
}
