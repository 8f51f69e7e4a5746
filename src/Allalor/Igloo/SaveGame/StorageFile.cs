using System;
using System.IO;
using Allalor.Igloo.SaveGame.IO;
using Allalor.Igloo.SaveGame.Security;
using Allalor.Igloo.SaveGame.Serialization;
using UnityEngine;

namespace Allalor.Igloo.SaveGame
{
	/// <summary>
	/// Saves one data set to a single file under persistentDataPath, made of a leading int32 layout
	/// version followed by whatever the save delegate writes, passed through SecureFile on both
	/// read and write.
	/// </summary>
	public class StorageFile : IDisposable
	{
		private string m_SubPath;
		private string m_FileName;
		private string m_FullPath;
		private string m_FullPathDir;
		private string m_FullPathFile;
		private int m_DataLayoutVersion;
		private bool m_Encrypted;
		private bool m_CloudStored;
		private Action<StorageFile, BinaryReader, int> m_OnLoad;
		private Action<StorageFile, BinaryWriter> m_OnSave;
		private Action<StorageFile, BinaryWriter> m_OnReset;
		private Func<StorageFile, int> m_GetSaveSizeInBytes;
		private bool m_disposedValue;

		private StorageFile()
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="Allalor.Igloo.SaveGame.StorageFile"/> class.
		/// </summary>
		/// <param name="aSubPath">Relative sub-path (directory) to store file in.</param>
		/// <param name="aFileName">File name without relative or full path.</param>
		/// <param name="aDataLayoutVersion">Version of the data layout. This is written at the head of the binary file on Save(), and can be read back in OnLoad() delegate.</param>
		/// <param name="aLoadMethod">Method to call on Load().</param>
		/// <param name="aSaveMethod">Method to call on Save().</param>
		/// <param name="aResetMethod">Method to call on Reset().</param>
		/// <exception cref="System.ArgumentNullException">
		/// aSubPath, aLoadMethod, aSaveMethod are <c>null</c>.
		/// </exception>
		/// <exception cref="System.ArgumentException">
		/// aSubPath contains invalid characters - OR - aFileName is <c>null</c> or empty - OR - aFileName contains invalid characters. See <see cref="System.IO.Path.GetInvalidPathChars()"/> and <see cref="System.IO.Path.GetInvalidFileNameChars()"/>.
		/// </exception>
		/// <exception cref="System.ArgumentOutOfRangeException">
		/// aDataLayoutVersion is less than 0.
		/// </exception>
		public StorageFile(string aSubPath, string aFileName, int aDataLayoutVersion, Action<StorageFile, BinaryReader, int> aLoadMethod,
			Action<StorageFile, BinaryWriter> aSaveMethod, Action<StorageFile, BinaryWriter> aResetMethod)
		{
			if (aSubPath == null)
				throw new ArgumentNullException("aSubPath");
			if (aSubPath.ContainsInvalidPathChars())
				throw new ArgumentException("Argument contains illegal characters.", "aSubPath");
			if (String.IsNullOrEmpty(aFileName))
				throw new ArgumentException("Argument cannot be null or empty.", "aFileName");
			if (aFileName.ContainsInvalidFileNameChars())
				throw new ArgumentException("Argument contains illegal characters.", "aFileName");
			// Zero is allowed as a layout version; only negative values are rejected.
			if (aDataLayoutVersion < 0)
				throw new ArgumentOutOfRangeException("aDataLayoutVersion", aDataLayoutVersion, "Argument must be greater than or equal to 0.");
			// The reset method is not checked here because it is optional; Reset() throws if it
			// was not given.
			if (aLoadMethod == null)
				throw new ArgumentNullException("aLoadMethod");
			if (aSaveMethod == null)
				throw new ArgumentNullException("aSaveMethod");

			m_SubPath = aSubPath.Sanitize();
			m_FileName = aFileName;
			m_FullPath = IO.Path.Combine(UnityEngine.Application.persistentDataPath, m_SubPath);
			// The directory is taken from FullPath, so it is the parent of the sub-path folder,
			// not the folder the file goes into.
			m_FullPathDir = IO.Path.GetDirectoryName(m_FullPath);
			m_FullPathFile = IO.Path.Combine(this.FullPath, this.FileName);
			m_DataLayoutVersion = aDataLayoutVersion;
			// New files default to encrypted and cloud stored; change the properties before the
			// first Save() to opt out.
			m_CloudStored = true;
			m_Encrypted = true;

			m_OnLoad = aLoadMethod;
			m_OnSave = aSaveMethod;
			m_OnReset = aResetMethod;
		}

		public string SubPath
		{
			get { return m_SubPath; }
		}

		public string FileName
		{
			get { return m_FileName; }
		}

		public string FullPath
		{
			get { return m_FullPath; }
		}

		public string FullPathDir
		{
			get { return m_FullPathDir; }
		}

		public string FullPathFile
		{
			get { return m_FullPathFile; }
		}

		public int DataLayoutVersion
		{
			get { return m_DataLayoutVersion; }
			private set { m_DataLayoutVersion = value; }
		}

		public bool Encrypted
		{
			get { return m_Encrypted; }
			set { m_Encrypted = value; }
		}

		public StringAdapter Passkey { get; set; }

		public bool CloudStored
		{
			get { return m_CloudStored; }
			set { m_CloudStored = value; }
		}

		public Func<StorageFile, int> GetSaveSizeInBytes
		{
			get { return m_GetSaveSizeInBytes; }
			set { m_GetSaveSizeInBytes = value; }
		}

		/// <summary>
		/// Load the storage file contents with the delegate method given at construction.
		/// </summary>
		/// <exception cref="Allalor.Igloo.SaveGame.Serialization.SerializationException">Exception occurred in the delegate method call.</exception>
		public void Load()
		{
			if (!Exists())
				throw new SerializationException(string.Format("File not found ({0}).", FullPathFile));

			byte[] buffer = null;

			using (FileStream fs = new FileStream(FullPathFile, FileMode.Open, FileAccess.Read, FileShare.None))
			{
				// The whole file is read into memory before any parsing, and the exclusive share
				// mode blocks other writers while it is read.
				buffer = SecureFile.ReadSecureFile((string)Passkey, fs);
			}

			using (MemoryStream ms = new MemoryStream(buffer))
			using (BinaryReader r = new BinaryReader(ms))
			{
				// The layout version is read before the delegate is called so the delegate can
				// branch on older layouts; it also replaces the version given at construction.
				DataLayoutVersion = r.ReadInt32();
				try {
					// The reader is positioned just past the four-byte version header.
					m_OnLoad(this, r, DataLayoutVersion);
				} catch (Exception e) {
					throw new SerializationException("Error in OnLoad(StorageFile, BinaryReader, int) delegate.", e);
				}
			}
		}

		/// <summary>
		/// Save the storage file contents with the delegate method given at construction.
		/// </summary>
		/// <exception cref="Allalor.Igloo.SaveGame.Serialization.SerializationException">Exception occurred in the delegate method call.</exception>
		public void Save()
		{
			InternalSave(m_OnSave, "OnSave");
		}

		/// <summary>
		/// Reset the storage file to default values with the delegate method given at construction.
		/// </summary>
		/// <exception cref="System.ArgumentNullException">
		/// No reset method was given in constructor (i.e. aResetMethod is <c>null</c>).
		/// </exception>
		/// <exception cref="Allalor.Igloo.SaveGame.Serialization.SerializationException">Exception occurred in the delegate method call.</exception>
		public void Reset()
		{
			// The parameter name refers to the constructor argument, since that is where the
			// missing method should have been supplied.
			if (m_OnReset == null)
				throw new ArgumentNullException("aResetMethod", "No reset method was given at construction of StorageFile object.");

			// Defaults are written to disk first and then loaded back, so in-memory state always
			// comes from the file's round trip.
			InternalSave(m_OnReset, "OnReset");
			this.Load();
		}

		/// <summary>
		/// Determines whether the file at <see cref="Allalor.Igloo.SaveGame.StorageFile.FullPathFile"/> exists.
		/// </summary>
		/// <returns><c>true</c> if the Storage File exists; otherwise, <c>false</c>.</returns>
		public bool Exists()
		{
			return IO.File.Exists(this.FullPathFile);
		}

		/// <summary>
		/// Delete the file specified by <see cref="Allalor.Igloo.SaveGame.StorageFile.FullPathFile"/>.
		/// </summary>
		public void Delete()
		{
			if (Exists())
				IO.File.Delete(this.FullPathFile);
		}

		/// <summary>
		/// Moves the storage file to a new subpath and/or file name.
		/// </summary>
		/// <param name="aNewSubPath">New sub-path (directory) to store file in.</param>
		/// <param name="aNewFileName">New file name.</param>
		public void Move(string aNewSubPath, string aNewFileName)
		{
			// Validation matches the constructor, and the exception parameter names use the
			// constructor's names.
			if (aNewSubPath == null)
				throw new ArgumentNullException("aSubPath");
			if (aNewSubPath.ContainsInvalidPathChars())
				throw new ArgumentException("Argument contains illegal characters.", "aSubPath");
			if (String.IsNullOrEmpty(aNewFileName))
				throw new ArgumentException("Argument cannot be null or empty.", "aFileName");
			if (aNewFileName.ContainsInvalidFileNameChars())
				throw new ArgumentException("Argument contains illegal characters.", "aFileName");

			string newSubPath = aNewSubPath.Sanitize();
			string newFullPath = IO.Path.Combine(UnityEngine.Application.persistentDataPath, newSubPath);
			string newFullPathFile = IO.Path.Combine(newFullPath, aNewFileName);

			// If no file exists yet, only the paths change, so a later Save() writes to the new
			// location.
			if (Exists())
			{
				if (!IO.Directory.Exists(newFullPath))
					IO.Directory.CreateDirectory(newFullPath);
				IO.File.Move(FullPathFile, newFullPathFile);
			}

			m_SubPath = newSubPath;
			m_FileName = aNewFileName;
			m_FullPath = newFullPath;
			// Every path field is recomputed so it stays consistent with the new sub-path.
			m_FullPathDir = IO.Path.GetDirectoryName(newFullPath);
			m_FullPathFile = newFullPathFile;
		}

		/// <summary>
		/// Renames the <see cref="Allalor.Igloo.SaveGame.StorageFile.FileName"/>.
		/// </summary>
		/// <param name="aNewFileName">New file name.</param>
		public void Rename(string aNewFileName)
		{
			// The file keeps its current sub-path.
			this.Move(this.SubPath, aNewFileName);
		}

		/// <summary>
		/// Internal save file with a method to invoke.
		/// </summary>
		/// <param name="aWriteMethod">Method to invoke to write file.</param>
		/// <param name="aWriteMethodName">Write method name for exception message.</param>
		/// <exception cref="Serialization.SerializationException">Exception occurred in the delegate method call.</exception>
		private void InternalSave(Action<StorageFile, BinaryWriter> aWriteMethod, string aWriteMethodName)
		{
			// The file is written into FullPath, so that folder (with any missing parents) is made
			// first.
			if (!IO.Directory.Exists(this.FullPath))
				IO.Directory.CreateDirectory(this.FullPath);

			// The size delegate is only an initial capacity hint; the stream grows if more is
			// written, for example 1024 bytes when no delegate is set.
			int capacity = GetSaveSizeInBytes == null ? 1024 : this.GetSaveSizeInBytes(this);
			using (MemoryStream ms = new MemoryStream(capacity))
			using (BinaryWriter w = new BinaryWriter(ms))
			{
				// The version header is written first so that Load() can read it back before
				// calling its delegate.
				w.Write(this.DataLayoutVersion);
				try {
					aWriteMethod(this, w);
				} catch (Exception e) {
					throw new SerializationException(string.Format("Error in {0}(StorageFile, BinaryWriter) delegate.", aWriteMethodName), e);
				}
				// GetBuffer returns the whole backing array, which may be longer than the data, so
				// only the first Length bytes are passed on.
				var raw = ms.GetBuffer();
				var size = (int)ms.Length;

				// FileMode.Create truncates any existing file, and it is opened only after the
				// delegate has succeeded, so a failing delegate leaves the old file untouched.
				using (FileStream fs = new FileStream(FullPathFile, FileMode.Create, FileAccess.Write, FileShare.None))
				{
					SecureFile.WriteSecureFile(Encrypted, (string)Passkey, raw, 0, size, fs);
				}
			}
		}

		protected virtual void Dispose(bool disposing)
		{
			if (!m_disposedValue)
			{
				if (disposing)
				{
					// Dispose managed objects.
					m_OnLoad = null;
					m_OnSave = null;
					m_OnReset = null;
					this.GetSaveSizeInBytes = null;
				}

				// The flag is set even when called with disposing false, so later calls do
				// nothing.
				m_disposedValue = true;
			}
		}

		public void Dispose()
		{
			Dispose(true);
		}
	}
}
