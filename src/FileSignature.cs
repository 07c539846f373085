/*
 * Identifies a file by path, size and last write time, and stores or loads these through a binary
 * stream, so a cached result can be checked against the file on disk with Match.
 */
using System.IO;
using System;

namespace DevExpress.SolriNex.StructuralParser {
	public class FileSignature {
		string _Path;
		long _Size;
		DateTime _LastChange;
		FileSignature() { }
		public FileSignature(string path) {
			FileInfo info = new FileInfo(path);
			_Path = path;
			_Size = info.Length;
			_LastChange = info.LastWriteTime;
		}
		public FileSignature(string path, long size, DateTime lastChange) {
			_Path = path;
			_Size = size;
			_LastChange = lastChange;
		}
		/// <summary>
		/// Layout is a length-prefixed path, an Int64 size, then Int64 ticks, the order
		/// Read(BinaryReader) expects.
		/// </summary>
		public void Write(BinaryWriter writer) {
			writer.Write(_Path);
			writer.Write(_Size);
			// Only ticks are stored, so DateTimeKind is lost; DateTime equality in Match compares
			// ticks alone, so matching is unaffected.
			writer.Write(_LastChange.Ticks);
			writer.Flush();
		}
		public bool Match(FileSignature signature) {
			return _Path == signature.Path && _LastChange == signature._LastChange && _Size == signature.Size;
		}
		static public FileSignature Read(BinaryReader reader) {
			FileSignature result = new FileSignature();
			result._Path = reader.ReadString();
			result._Size = reader.ReadInt64();
			long lTicks = reader.ReadInt64();
			result._LastChange = new DateTime(lTicks);
			return result;
		}
		/// <summary>
		/// Returns null when the file is missing; otherwise it reads only the signature at the
		/// file's start.
		/// </summary>
		static public FileSignature Read(string cacheFileName) {
			if (!File.Exists(cacheFileName))
				return null;
			BinaryReader reader = new BinaryReader(new FileStream(cacheFileName, FileMode.Open));
			FileSignature result;
			try {
				result = Read(reader);
			}
			finally {
				reader.Close();
			}
			return result;
		}
		public DateTime LastChange { get { return _LastChange; } }
		public string Path { get { return _Path; } }
		public long Size { get { return _Size; } }
	}
}
