namespace Zentevo.Navigation.Gps
{
	using System;
	using System.IO;
	using System.Text;

	/// <summary>
	/// Reader class for a <a href="http://www.tomtom.net/">TomTom</a> intermediate POI file.
	/// </summary>
	internal class IntermediatePoiFile
	{
		private readonly StreamReader _reader;
		private Place _place;

		/// <summary>
		/// Initializes a new instance of the <see cref="IntermediatePoiFile"/> class.
		/// </summary>
		/// <param name="intFileName">Name of the POI dump file.</param>
		public IntermediatePoiFile(string intFileName)
		{
			_reader = new StreamReader(intFileName, Encoding.Default);
		}

		/// <summary>
		/// Gets the current place
		/// </summary>
		/// <value>The current place</value>
		public Place Place
		{
			get { return _place; }
		}

		/// <summary>
		/// Reads the next POI from intermediate stream.
		/// </summary>
		/// <returns>False if no more POI are available, otherwise true.</returns>
		public bool ReadPlace()
		{
			string line;

			// Skips blank lines and comment lines, then returns after the first data line, so each
			// call consumes exactly one place.
			while ((line = _reader.ReadLine()) != null)
			{
				line = line.Trim();
				if (line == string.Empty)
				{
					continue;
				}

				if (line[0] == '#')
				{
					continue;
				}

				// Three tab-separated fields are name, latitude, longitude; two fields mean an
				// unnamed place. Any other count stops reading with an exception.
				string[] values = line.Split('\t');
				if (values.Length == 3)
				{
					_place = new Place();
					_place.Name = values[0];
					// Convert.ToInt32 throws on text that is not an integer, so a malformed
					// coordinate aborts the whole read.
					_place.Latitude = Convert.ToInt32(values[1]);
					_place.Longitude = Convert.ToInt32(values[2]);
				}
				else if (values.Length == 2)
				{
					_place = new Place();
					_place.Name = string.Empty;
					_place.Latitude = Convert.ToInt32(values[0]);
					_place.Longitude = Convert.ToInt32(values[1]);
				}
				else
				{
					throw new Exception("Invalid intermediate file");
				}

				return true;
			}

			return false;
		}

		/// <summary>
		/// Closes this reader and releases any system resources associated with the stream.
		/// </summary>
		public void Close()
		{
			_reader.Close();
		}
	}
}
