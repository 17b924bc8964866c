/*
 * Coordinate kinds; None is -1, so A, B and C are 0, 1, 2.
 */
namespace Zentevo.Navigation.Gps
{
    public enum GpsCoordinateType
    {
        None = -1,
        A,
        B,
        C
    }
}
