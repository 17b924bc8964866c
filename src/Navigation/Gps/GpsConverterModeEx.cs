/*
 * Pairs a source and a destination coordinate type, holding the two ends of one conversion.
 */
namespace Zentevo.Navigation.Gps
{
  public struct GpsConverterModeEx
  {
    public GpsCoordinateType Source;
    public GpsCoordinateType Destination;

    public GpsConverterModeEx(GpsCoordinateType source, GpsCoordinateType destination)
    {
      this.Source = source;
      this.Destination = destination;
    }
  }
}
