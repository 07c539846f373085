/*
 * Holds one index record (name, size and first cluster) and writes or reads it in one of two
 * layouts chosen by the caller's skipFileName flag. The full layout uses BinaryWriter and
 * BinaryReader: a length-prefixed string followed by two Int64 values. The short layout reads or
 * writes only the two 64-bit numbers as raw bytes, so a record's numbers can be rewritten in place
 * without touching its name. The caller must position the stream at the record start or at its
 * numbers before either call.
 */
using System;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
  public class CacheFileInfo
  {
    public const int INT_FileNameSize = 9;
    /// <summary>
    /// Record size is 9 name bytes plus two 8-byte numbers, 9 + 16 = 25; the table finds record n
    /// at 4 + n * 25 with it.
    /// </summary>
    public const int INT_FileInfoSize = INT_FileNameSize + 16;
    public const int INT_ClusterInfoSize = 8;

    private string _FileName;
    private long _FileSize;
    private long _StartCluster; // first cluster

    /// <summary>
    /// Size and start cluster default to -1; Read overwrites all three fields in full mode.
    /// </summary>
    public CacheFileInfo() : this(string.Empty, -1, -1)
    {
    }

    public CacheFileInfo(string fileName, long fileSize, long startCluster)
    {
      _FileName = fileName;
      _FileSize = fileSize;
      _StartCluster = startCluster;
    }

    private void ReadDataFromBinaryReader(Stream stream)
    {
      BinaryReader reader = new BinaryReader(stream);
      _FileName = reader.ReadString();
      _FileSize = reader.ReadInt64();
      _StartCluster = reader.ReadInt64();
    }

    /// <summary>
    /// Reads the 16 bytes holding size and start cluster and leaves _FileName as it was, so the
    /// stream must already sit past the 9 name bytes.
    /// </summary>
    private void ReadDataFromStream(Stream stream)
    {
      byte[] buffer = new byte[2 * INT_ClusterInfoSize];
      stream.Read(buffer, 0, 2 * INT_ClusterInfoSize);
      _FileSize = BitConverter.ToInt64(buffer, 0);
      _StartCluster = BitConverter.ToInt64(buffer, INT_ClusterInfoSize);
    }

    /// <summary>
    /// Overwrites only the two numbers, keeping the name bytes written when the record was first
    /// added.
    /// </summary>
    private void WriteDataViaStream(Stream stream)
    {
      stream.Write(BitConverter.GetBytes(_FileSize), 0, INT_ClusterInfoSize);
      stream.Write(BitConverter.GetBytes(_StartCluster), 0, INT_ClusterInfoSize);
      stream.Flush();
    }

    private void WriteDataViaBinaryWriter(Stream stream)
    {
      BinaryWriter writer = new BinaryWriter(stream);
      writer.Write(_FileName);
      writer.Write(_FileSize);
      writer.Write(_StartCluster);
      writer.Flush();
    }

    /// <summary>
    /// skipFileName must agree with where the stream was positioned: true expects the numbers,
    /// false the record start.
    /// </summary>
    public void Read(Stream stream, bool skipFileName)
    {
      if (skipFileName)
        ReadDataFromStream(stream);
      else
        ReadDataFromBinaryReader(stream);
    }

    public void Write(Stream stream, bool skipFileName)
    {
      if (skipFileName)
        WriteDataViaStream(stream);
      else
        WriteDataViaBinaryWriter(stream);
    }

    public string FileName
    {
      get { return _FileName; }
      set { _FileName = value; }
    }

    public long FileSize
    {
      get { return _FileSize; }
      set { _FileSize = value; }
    }

    public long StartCluster
    {
      get { return _StartCluster; }
      set { _StartCluster = value; }
    }
  }
}
