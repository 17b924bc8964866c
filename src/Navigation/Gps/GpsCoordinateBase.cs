/*
 * Shares one field check among the coordinate types: exact length, only the characters '0'–'9',
 * and a value no greater than a maximum.
 */
namespace Zentevo.Navigation.Gps
{
  using System;

  public abstract class GpsCoordinateBase
  {
    protected static bool IsGpsNumberOk(string n, int length, int max)
    {
      if (n.Length != length)
        return false;

      foreach (var ch in n)
      {
        if (ch < '0' || ch > '9')
          return false;
      }
        
      // The digit loop runs first, so only plain digit strings reach the conversion, for example
      // "05" → 5.
      var number = Convert.ToInt64(n, 10);

      return number >= 0 && number <= max;
    }
  }
}
