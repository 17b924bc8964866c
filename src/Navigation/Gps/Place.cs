/*
 * Holds a named integer-coordinate point; IsEmpty is true only for the default value.
 */
namespace Zentevo.Navigation.Gps
{
	public struct Place
	{
		public int Latitude;
		public int Longitude;
		public string Name;

		public bool IsEmpty
		{
			get { return Latitude == 0 && Longitude == 0 && Name == null; }
		}
	}
}
