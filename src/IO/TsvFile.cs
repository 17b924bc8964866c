/*
 * Appends lines to a tab-separated text file, or reads it back one line at a time as tab-split
 * fields, depending on which constructor built the instance. The two-argument constructors open a
 * writer in append mode and write the header only when the file does not exist yet and the header
 * is non-empty. The three-argument constructor opens a reader instead and skips one line when a
 * header was given. Dispose closes whichever stream was opened, and the finalizer also runs it.
 */
using System;
using System.IO;
using System.Text;

namespace Zentevo.IO
{
	public class TsvFile : IDisposable
	{
		private readonly StreamWriter _writer;
		private readonly StreamReader _reader;
		private readonly string _fileName;
		private readonly string _header;
		private bool _disposed;

		public TsvFile(string fileName, string header)
		{
			_fileName = fileName;
			_header = header;

			bool writeHeader = false;

			// The existence check must run before the writer is opened, because opening in append
			// mode creates the file.
			if (header != string.Empty && !File.Exists(fileName))
				writeHeader = true;

			_writer = new StreamWriter(_fileName, true, Encoding.Default);
			// The finalizer below flushes and closes the stream, so the stream's own finalizer must
			// not close it first.
			GC.SuppressFinalize(_writer.BaseStream);

			if (writeHeader)
				_writer.WriteLine(header);
		}

		public TsvFile(string filename) : this(filename, string.Empty)
		{
		}

		public TsvFile(string fileName, string header, bool analyze)
		{
			_fileName = fileName;
			_header = header;

			if (!analyze)
				throw new Exception("Analyze mode must be enabled!");

			if (!File.Exists(fileName))
				_reader = null;
			else
			{
				_reader = new StreamReader(fileName, Encoding.Default);
				
				// An empty header means the file has no header line, so the first line read is
				// already data.
				if (_header != string.Empty)
					_reader.ReadLine();
			}
		}

		/// <summary>
		/// Also flushes on finalisation, so lines of a writer dropped without Dispose are kept.
		/// </summary>
		~TsvFile()
		{
			Dispose();
		}

		public bool Exist
		{
			get { return File.Exists(_fileName); }
		}

		public void Add(string line)
		{
			if (_reader != null)
				throw new Exception("Add method cannot be called in analyze mode!");
			
			_writer.WriteLine(line);
		}
	    
		public string[] Read()
		{
			// A reading instance whose file did not exist at construction has no reader and always
			// returns null here.
			if (_reader == null)
				return null;
			
			// ReadLine gives null at end of file, so callers loop until Read returns null.
			string line = _reader.ReadLine();
			
			if (Text.StringUtility.IsNullOrEmpty(line))
				return null;
			
			return line.Split('\t');
		}
		
		public void Dispose()
		{
			// The flag stops a second close when Dispose is called explicitly and then again from
			// the finalizer.
			if (!_disposed)
			{
				if (_reader != null)
					_reader.Close();

				if (_writer != null)
				{
					_writer.Flush();
					_writer.Close();
				}

				_disposed = true;
			}
		}
	}
}
