/*
 * Saves, loads and removes byte data as one file per key in a single directory. Every public
 * operation catches its exceptions and hands them to the optional reporter. It then returns null,
 * -1 or nothing, so callers see a failure only as missing data.
 */
using System;
using System.IO;
using System.Text;
using online.common.bootstrap.errorreporting;

namespace common.x.persistence
{
	/// <summary>
	/// Keeps each key as a file of one directory; the key's UTF-8 text is the file name.
	/// </summary>
	public class DirectoryPersistor : IRawPersistor
	{
		private readonly string directory;
		private readonly IExceptionReporter exceptionReporter;

		public DirectoryPersistor(string directory, IExceptionReporter exceptionReporter)
		{
			this.directory = directory;
			this.exceptionReporter = exceptionReporter;
		}

		public string Directory
		{
			get { return directory; }
		}

		private string PathOf(byte[] key)
		{
			string name = Encoding.UTF8.GetString(key);
			foreach (char c in Path.GetInvalidFileNameChars())
			{
				// Characters not allowed in file names become '_', so keys that differ only in
				// such characters share one file.
				name = name.Replace(c, '_');
			}
			return Path.Combine(directory, name);
		}

		public void Save(byte[] key, params ArraySegment<byte>[] values)
		{
			try
			{
				System.IO.Directory.CreateDirectory(directory);
				string path = PathOf(key);
				// The data is first written whole to a ".tmp" file and only then copied over the
				// target, so an error while writing leaves the earlier file unchanged.
				string temporary = path + ".tmp";
				using (FileStream file = File.Create(temporary))
				{
					foreach (ArraySegment<byte> value in values)
					{
						file.Write(value.Array, value.Offset, value.Count);
					}
				}
				File.Copy(temporary, path, true);
				File.Delete(temporary);
			}
			catch (Exception e)
			{
				Report(e);
			}
		}

		public byte[] Load(byte[] key)
		{
			try
			{
				string path = PathOf(key);
				return File.Exists(path) ? File.ReadAllBytes(path) : null;
			}
			catch (Exception e)
			{
				Report(e);
				return null;
			}
		}

		/// <summary>
		/// The size in bytes of a key's file, or -1 when there is none.
		/// </summary>
		public long GetFileSize(byte[] key)
		{
			try
			{
				FileInfo file = new FileInfo(PathOf(key));
				return file.Exists ? file.Length : -1;
			}
			catch (Exception e)
			{
				Report(e);
				return -1;
			}
		}

		public void Remove(byte[] key)
		{
			try
			{
				string path = PathOf(key);
				if (File.Exists(path))
				{
					File.Delete(path);
				}
			}
			catch (Exception e)
			{
				Report(e);
			}
		}

		private void Report(Exception e)
		{
			// Without a reporter, errors are dropped with no trace.
			if (exceptionReporter != null)
			{
				exceptionReporter.Report("DirectoryPersistor(" + directory + "): " + e.Message, e.StackTrace);
			}
		}
	}
}
