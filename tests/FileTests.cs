/*
 * Checks the TomTom overlay reader and writer and the tab-separated log file against files written
 * into a fresh temporary folder. Each test builds its input bytes or text itself, runs PoiFile or
 * TsvFile on it, and compares the dump lines, places or file lines with fixed expectations. xUnit
 * makes a new instance for each test, so the constructor and Dispose give each test its own folder
 * and remove it afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Xunit;
using Zentevo.IO;
using Zentevo.Navigation.Gps;
using Zentevo.Navigation.TomTom;

namespace Zentevo.Rosebud.Tests
{
	/// <summary>
	/// The TomTom overlay files and the tab-separated SMS log.
	/// </summary>
	public class FileTests : IDisposable
	{
		/// <summary>
		/// A new GUID for each instance keeps the folders of different tests apart.
		/// </summary>
		private readonly string _folder = Path.Combine(Path.GetTempPath(), "rosebud-" + Guid.NewGuid().ToString("N"));

		public FileTests()
		{
			Directory.CreateDirectory(_folder);
		}

		public void Dispose()
		{
			Directory.Delete(_folder, true);
		}

		/// <summary>
		/// An overlay with a deleted, a skipper, an extended and a simple record, in that order.
		/// </summary>
		private string WriteOverlay()
		{
			string file = Path.Combine(_folder, "test.ov2");
			using (BinaryWriter writer = new BinaryWriter(File.Create(file)))
			{
				// Each record starts with its type byte and a little-endian int length that counts
				// the whole record, type byte included: here 1 + 4 + 3 = 8.
				writer.Write((byte)PoiRecordType.Deleted);
				writer.Write(8);
				writer.Write(new byte[3]);
				writer.Write((byte)PoiRecordType.Skipper);
				// The skipper's length 21 is its type byte plus five ints. Its four coordinates
				// are written longitude first, and Dump prints each pair latitude first.
				foreach (int value in new[] { 21, 1600000, 4800000, 1700000, 4900000 }) writer.Write(value);
				writer.Write((byte)PoiRecordType.Extended);
				// 13 covers the type, length, longitude and latitude. The 9 name bytes split as
				// Cam\0, ID\0 and two closing zeros, 4 + 3 + 2.
				writer.Write(13 + 4 + 3 + 2);
				writer.Write(1612500);
				writer.Write(4820833);
				writer.Write(Encoding.ASCII.GetBytes("Cam\0ID\0\0\0"));
				writer.Write((byte)PoiRecordType.Simple);
				// 13 for the fixed fields plus 5 for Home with its closing zero.
				writer.Write(13 + 5);
				writer.Write(1612600);
				writer.Write(4820900);
				writer.Write(Encoding.ASCII.GetBytes("Home\0"));
			}

			return file;
		}

		[Fact]
		public void OverlayRecordsDumpValidateAndRoundTripThroughTheIntermediateFile()
		{
			string overlay = WriteOverlay();
			List<string> lines = new List<string>();

			// Dump is expected to give one line for every record, deleted and skipper ones
			// included, in file order.
			new PoiFile(overlay).Dump(lines.Add);

			Assert.Equal(new[]
			{
				"DELETED",
				"SKIPPER; 4800000; 1600000; 4900000; 1700000",
				"EXTENDED; 4820833; 1612500; NAME=Cam;ID=ID",
				"SIMPLE; 4820900; 1612600; Home"
			}, lines);
			Assert.True(PoiFile.Validate(overlay));
			Assert.False(PoiFile.Validate(Path.Combine(_folder, "missing.ov2")));
			// GetFirstPlace is expected to pass over the extended record and give the simple one.
			Place first = new PoiFile(overlay).GetFirstPlace();
			Assert.Equal("Home", first.Name);
			Assert.Equal(4820900, first.Latitude);
			Assert.True(new PoiFile(overlay).GetSinglePlace().IsEmpty);

			string intermediate = Path.Combine(_folder, "test.txt");
			string copy = Path.Combine(_folder, "copy.ov2");
			// Only the two places survive the round trip, both as simple records, with the
			// extended record's fields kept as its name text.
			PoiFile.DumpIntermediateFile(overlay, intermediate);
			PoiFile.FromIntermediateFile(intermediate, copy);
			lines.Clear();
			new PoiFile(copy).Dump(lines.Add);

			Assert.Equal(new[] { "SIMPLE; 4820833; 1612500; NAME=Cam;ID=ID", "SIMPLE; 4820900; 1612600; Home" }, lines);
			// Writing to an overlay that already exists fails with an IOException.
			Assert.Throws<IOException>(() => PoiFile.FromIntermediateFile(intermediate, copy));
		}

		[Fact]
		public void IntermediateFileTakesUnnamedPlacesAndRefusesOtherRows()
		{
			string intermediate = Path.Combine(_folder, "test.txt");
			string overlay = Path.Combine(_folder, "test.ov2");
			// The comment line and the empty line are skipped. A row with only latitude and
			// longitude gives a place with an empty name.
			File.WriteAllText(intermediate, "# comment\n\n4820833\t1612500\n");

			PoiFile.FromIntermediateFile(intermediate, overlay);

			Place place = new PoiFile(overlay).GetSinglePlace();
			Assert.Equal(string.Empty, place.Name);
			Assert.Equal(1612500, place.Longitude);
			File.WriteAllText(intermediate, "Home\t1\t2\t3\n");
			// xUnit's Assert.Throws matches the exact type, so this expects a plain Exception for
			// a row of four fields.
			Assert.Throws<Exception>(() => PoiFile.FromIntermediateFile(intermediate, Path.Combine(_folder, "bad.ov2")));
		}

		[Fact]
		public void UnknownRecordTypeFailsValidationAndReading()
		{
			string overlay = Path.Combine(_folder, "bad.ov2");
			// Type byte 9 is followed by a zero length. Both Validate and the reader are expected
			// to refuse it as an unknown type.
			File.WriteAllBytes(overlay, new byte[] { 9, 0, 0, 0, 0 });

			Assert.False(PoiFile.Validate(overlay));
			Assert.Throws<Exception>(() => new PoiFile(overlay).GetFirstPlace());
		}

		[Fact]
		public void PlaceNameWithAnUmlautReadsBackUnchanged()
		{
			string overlay = Path.Combine(_folder, "umlaut.ov2");
			Place place = new Place();
			place.Name = "Hütte";
			place.Latitude = 4731250;
			place.Longitude = 950416;
			List<string> lines = new List<string>();

			new PoiFile(overlay).WriteSinglePlace(place);
			new PoiFile(overlay).Dump(lines.Add);

			// The non-ASCII name has to come back unchanged through both GetFirstPlace and Dump.
			Assert.Equal("Hütte", new PoiFile(overlay).GetFirstPlace().Name);
			Assert.Equal(new[] { "SIMPLE; 4731250; 950416; Hütte" }, lines);
		}

		[Fact]
		public void TsvFileWritesTheHeaderOnceAndReadsTheRowsBack()
		{
			string log = Path.Combine(_folder, "log.tsv");
			// The header is written only when the file is new, so the second writer appends just
			// its row.
			using (TsvFile file = new TsvFile(log, "A\tB")) file.Add("1\t2");
			using (TsvFile file = new TsvFile(log, "A\tB")) file.Add("3\t4");

			Assert.Equal(new[] { "A\tB", "1\t2", "3\t4" }, File.ReadAllLines(log));
			// The third argument opens the file for reading. Read skips the header, gives the next
			// row split at tabs, and gives null at the end. Add is refused.
			using (TsvFile file = new TsvFile(log, "A\tB", true))
			{
				Assert.Equal(new[] { "1", "2" }, file.Read());
				Assert.Equal(new[] { "3", "4" }, file.Read());
				Assert.Null(file.Read());
				Assert.Throws<Exception>(() => file.Add("5\t6"));
			}
			// A missing file in read mode reports Exist as false and yields no rows instead of
			// throwing.
			using (TsvFile missing = new TsvFile(Path.Combine(_folder, "missing.tsv"), "A\tB", true))
			{
				Assert.False(missing.Exist);
				Assert.Null(missing.Read());
			}

			// Writers dropped without Dispose are flushed by the finalizer, and the process lives on.
			Action<int> drop = i => new TsvFile(Path.Combine(_folder, i + ".tsv"), "A\tB").Add("5\t6");
			for (int i = 0; i < 10; i++) drop(i);
			// Collect followed by WaitForPendingFinalizers makes the finalizers run before the
			// files are read.
			GC.Collect();
			GC.WaitForPendingFinalizers();
			for (int i = 0; i < 10; i++) Assert.Equal(new[] { "A\tB", "5\t6" }, File.ReadAllLines(Path.Combine(_folder, i + ".tsv")));
		}
	}
}
