namespace Zentevo.Navigation.TomTom
{
	using System;
	using System.IO;
	using System.Text;
	using Zentevo.Navigation.Gps;

	/// <summary>
	/// Class for accessing a <a href="http://www.tomtom.net/">TomTom</a> overlay file.
	/// </summary>
	public class PoiFile 
	{
		private readonly string _overlayFileName;

		/// <summary>
		/// Initializes a new instance of the <see cref="PoiFile"/> class.
		/// </summary>
		/// <param name="overlayFileName">Name of a POI (.OV2) overlay file.</param>
		public PoiFile(string overlayFileName)
		{
			_overlayFileName = overlayFileName;
		}

		/// <summary>
		/// Validates if file is a POI file.
		/// </summary>
		/// <param name="overlayFileName">Name of a POI (.OV2) overlay file.</param>
		/// <returns>True if it is a POI file, otherwise false.</returns>
		public static bool Validate(string overlayFileName)
		{
			if (File.Exists(overlayFileName))
			{
				FileStream fileStream = new FileStream(overlayFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
				// Only the first byte is checked, so a file passes when its first record type is
				// known even if the rest is corrupt.
				PoiRecordType type = (PoiRecordType)fileStream.ReadByte();
				fileStream.Close();
				return type == PoiRecordType.Deleted
					|| type == PoiRecordType.Skipper
					|| type == PoiRecordType.Simple
					|| type == PoiRecordType.Extended;
			}

			return false;
		}

		/// <summary>
		/// Parses the overlay input file and dumps all records into an intermediate POI file.
		/// </summary>
		/// <param name="srcFileName">Name of the source overlay file.</param>
		/// <param name="intFileName">Name of the destination intermediate file.</param>
		public static void DumpIntermediateFile(string srcFileName, string intFileName)
		{
			FileStream fileStream = new FileStream(srcFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
			BinaryReader reader = new BinaryReader(fileStream);
			Place poi;
			StreamWriter writer = new StreamWriter(intFileName,
				false,
				Encoding.Default);
			writer.WriteLine("# Intermediate poi file created by " 
				+ typeof(PoiFile) + " - www.poi-tools.example");

			try
			{
				// Each record starts with a type byte; unknown types throw, because their length
				// cannot be known and the stream would lose alignment.
				while (reader.BaseStream.Position < reader.BaseStream.Length)
				{
					PoiRecordType type = (PoiRecordType)reader.ReadByte();
					switch (type)
					{
						case PoiRecordType.Deleted:
							ReadDeletedRecordType(reader);
							break;
						case PoiRecordType.Skipper:						
							ReadSkipperRecordType(reader);
							break;
						case PoiRecordType.Simple:
							poi = ReadSimpleRecordType(reader);
							// Output uses the name, latitude, longitude column order that
							// IntermediatePoiFile reads back.
							writer.WriteLine(poi.Name + "\t" + poi.Latitude + "\t" + poi.Longitude);
							break;
						case PoiRecordType.Extended:
							poi = ReadExtendedRecordType(reader);
							writer.WriteLine(poi.Name + "\t" + poi.Latitude + "\t" + poi.Longitude);						
							break;
						default:
							throw new Exception(string.Format("Unknown record type {0}", type));
					}
				}
			}
			finally
			{
				writer.Flush();
				writer.Close();
				reader.Close();
				fileStream.Close();
			}
		}

		/// <summary>
		/// Creates an overlay file from an intermediate input file.
		/// </summary>
		/// <param name="intFileName">Name of the intermediate file.</param>
		/// <param name="dstFileName">Name of the destination overlay file.</param>
		public static void FromIntermediateFile(string intFileName, string dstFileName)
		{
			IntermediatePoiFile intermediatePoiFile = new IntermediatePoiFile(intFileName);
			FileStream fileStream = null;

			try
			{
				// CreateNew throws if the destination already exists, so an existing overlay is
				// never overwritten.
				fileStream = new FileStream(dstFileName, FileMode.CreateNew, FileAccess.Write, FileShare.Read);
				BinaryWriter writer = new BinaryWriter(fileStream);

				while (intermediatePoiFile.ReadPlace())
				{
					// Every place is written as a Simple record, so extended details from a dump
					// become plain names.
					WriteSimpleRecordType(writer, intermediatePoiFile.Place);
				}

				writer.Close();
			}
			finally
			{
				if (fileStream != null)
					fileStream.Close();
				intermediatePoiFile.Close();
			}
		}

		/// <summary>
		/// Reads the first record of a SIMPLE type.
		/// </summary>
		/// <returns>A valid POI or an empty place</returns>
		public Place GetSinglePlace()
		{
			FileStream fileStream = new FileStream(_overlayFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
			BinaryReader reader = new BinaryReader(fileStream);
			Place poi;

			try
			{
				// Only the very first record is examined; a file starting with any other type gives
				// an empty place.
				PoiRecordType type = (PoiRecordType)reader.ReadByte();
				if (type == PoiRecordType.Simple)
				{
					poi = ReadSimpleRecordType(reader);
				}
				else
				{
					poi = new Place();
				}
			}
			finally
			{
				reader.Close();
				fileStream.Close();
			}

			return poi;
		}

		/// <summary>
		/// Reads the first record of a SIMPLE type, skipping records of other types.
		/// </summary>
		/// <returns>A valid POI or an empty place</returns>
		public Place GetFirstPlace()
		{
			FileStream fileStream = new FileStream(_overlayFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
			BinaryReader reader = new BinaryReader(fileStream);
			Place poi = new Place();

			try
			{
				while (reader.BaseStream.Position < reader.BaseStream.Length)
				{
					PoiRecordType type = (PoiRecordType)reader.ReadByte();				
					switch (type)
					{
						case PoiRecordType.Deleted:
							ReadDeletedRecordType(reader);
							break;
						case PoiRecordType.Skipper:
							ReadSkipperRecordType(reader);
							break;
						case PoiRecordType.Simple:
							poi = ReadSimpleRecordType(reader);
							break;
						case PoiRecordType.Extended:
							ReadExtendedRecordType(reader);
							break;
						default:
							throw new Exception(string.Format("Unknown record type {0}", type));
					}

					// Stops at the first Simple record that yields a non-empty place; with none, the
					// result stays empty.
					if (!poi.IsEmpty)
					{
						break;
					}
				}
			}
			finally
			{
				reader.Close();
				fileStream.Close();
			}

			return poi;
		}

		/// <summary>
		/// Writes the given place as SIMPLE record to this POI file. File will be overwritten.
		/// </summary>
		/// <param name="poi">Place to add</param>
		public void WriteSinglePlace(Place poi)
		{
			FileStream fileStream = new FileStream(_overlayFileName, FileMode.Create, FileAccess.Write, FileShare.None);
			BinaryWriter writer = new BinaryWriter(fileStream);
			WriteSimpleRecordType(writer, poi);
			writer.Close();
			fileStream.Close();
		}

		/// <summary>
		/// Dumps this POI file to the specified line method.
		/// </summary>
		/// <param name="dumpMethod">Line writer.</param>
		public void Dump(DumpMethod dumpMethod)
		{
			FileStream fileStream = new FileStream(_overlayFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
			BinaryReader reader = new BinaryReader(fileStream);
			string line;
			Place poi;

			try
			{
				while (reader.BaseStream.Position < reader.BaseStream.Length)
				{
					PoiRecordType type = (PoiRecordType)reader.ReadByte();
					switch (type)
					{
						case PoiRecordType.Deleted:
							ReadDeletedRecordType(reader);
							dumpMethod("DELETED");
							break;
						case PoiRecordType.Skipper:						
							Place[] skipper = ReadSkipperRecordType(reader);
							line = string.Format("SKIPPER; {0}; {1}; {2}; {3}",
								skipper[0].Latitude,
								skipper[0].Longitude,
								skipper[1].Latitude,
								skipper[1].Longitude);
							dumpMethod(line);
							break;
						case PoiRecordType.Simple:
							poi = ReadSimpleRecordType(reader);
							dumpMethod(string.Format("SIMPLE; {0}; {1}; {2}",
								poi.Latitude,
								poi.Longitude,
								poi.Name));
							break;
						case PoiRecordType.Extended:
							poi = ReadExtendedRecordType(reader);
							dumpMethod(string.Format("EXTENDED; {0}; {1}; {2}",
								poi.Latitude,
								poi.Longitude,
								poi.Name));
							break;
						default:
							throw new Exception(string.Format("Unknown record type {0}", type));
					}
				}
			}
			finally
			{
				reader.Close();
				fileStream.Close();
			}
		}

		private static void ReadDeletedRecordType(BinaryReader reader)
		{
			int recordSize = reader.ReadInt32();
			// The stored size covers the whole record including the type byte and the size field,
			// hence the minus 5.
			ReadRecordBytes(reader, recordSize - 5);
		}

		private static byte[] ReadRecordBytes(BinaryReader reader, int count)
		{
			if (count < 0) throw new Exception(string.Format("Invalid record size {0}", count));
			long remaining = reader.BaseStream.Length - reader.BaseStream.Position;
			// Reading is capped at the bytes left, so a size that overruns the file ends the scan
			// instead of throwing.
			return reader.ReadBytes((int)Math.Min(count, remaining));
		}

		private static Place[] ReadSkipperRecordType(BinaryReader reader)
		{
			Place[] skipper = new Place[2];
			// The leading int is the record field that is read and discarded; the two points after
			// it are longitude before latitude.
			reader.ReadInt32();
			skipper[0].Longitude = reader.ReadInt32();
			skipper[0].Latitude = reader.ReadInt32();
			skipper[0].Name = string.Empty;
			skipper[1].Longitude = reader.ReadInt32();
			skipper[1].Latitude = reader.ReadInt32();
			skipper[1].Name = string.Empty;
			return skipper;
		}

		private static Place ReadSimpleRecordType(BinaryReader reader)
		{
			Place poi = new Place();
			int recordSize = reader.ReadInt32();
			poi.Longitude = reader.ReadInt32();
			poi.Latitude = reader.ReadInt32();
			// Subtracts the type byte, the size field and both coordinates; for a size of 18 that
			// leaves 5 name bytes.
			int trailingBytes = recordSize - 1 - 4 - 4 - 4;
			byte[] byteArray = ReadRecordBytes(reader, trailingBytes);
			StringBuilder builder = new StringBuilder();
			
			foreach (byte b in byteArray)
				if (b != 0) builder.Append((char) b);
			poi.Name = builder.ToString();
			
			return poi;
		}

		private static Place ReadExtendedRecordType(BinaryReader reader)
		{
			Place poi = new Place();
			int recordSize = reader.ReadInt32();
			poi.Longitude = reader.ReadInt32();
			poi.Latitude = reader.ReadInt32();
			
			byte b;
			StringBuilder builder = new StringBuilder();
			while ((b = reader.ReadByte()) != 0) builder.Append((char) b);
			string type = builder.ToString();
			
			builder = new StringBuilder();
			while ((b = reader.ReadByte()) != 0) builder.Append((char) b);
			string label = builder.ToString();

			// The 13 fixed bytes are type, size and coordinates, and each string adds its
			// terminating zero.
			int trailingBytes = recordSize - (1 + type.Length) - (1 + label.Length) - 13;
			ReadRecordBytes(reader, trailingBytes);
			poi.Name = string.Format("NAME={0};ID={1}", type, label);

			return poi;
		}

		private static void WriteSimpleRecordType(BinaryWriter writer, Place poi)
		{
			byte[] name = Encoding.GetEncoding("iso-8859-1").GetBytes(poi.Name);
			writer.Write((byte)PoiRecordType.Simple);
			// Size counts the name's bytes, terminator, type byte, size field and two coordinates; a
			// name of 3 gives 17.
			writer.Write(name.Length + 1 + 1 + 4 + 4 + 4);
			writer.Write(poi.Longitude);
			writer.Write(poi.Latitude);
			writer.Write(name);
			writer.Write((byte)0);
		}

		/// <summary>
		/// Represents the dump line writer method.
		/// </summary>
		public delegate void DumpMethod(string line);
	}
}
