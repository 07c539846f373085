using System.IO;
using System.Text;

namespace DevExpress.SolriNex.StructuralParser
{
  /// <summary>
  /// Name hashing and the 4-byte version header of the cache index file. The index stream is
  /// shared, so readers and writers over it are flushed, never disposed.
  /// </summary>
  public static class CacheUtils
  {
    private const int INT_CacheVersion = 1;

    /// <summary>
    /// 8 hex digits of the FNV-1a 32-bit hash of the UTF-8 name: BinaryWriter stores it in 9
    /// bytes, as CacheFileInfo's fixed records need. Stable across processes.
    /// </summary>
    public static string GetHashedFileName(string fileName)
    {
      uint hash = 2166136261;
      foreach (byte b in Encoding.UTF8.GetBytes(fileName))
      {
        hash ^= b;
        hash *= 16777619;
      }
      return hash.ToString("X8");
    }

    /// <summary>
    /// An index shorter than the 4-byte header fails the check.
    /// </summary>
    public static bool CheckVersion(Stream indexStream)
    {
      if (indexStream.Length < sizeof(int))
        return false;
      indexStream.Seek(0, SeekOrigin.Begin);
      BinaryReader reader = new BinaryReader(indexStream);
      return reader.ReadInt32() == INT_CacheVersion;
    }

    public static void WriteCacheVersion(Stream indexStream)
    {
      indexStream.Seek(0, SeekOrigin.Begin);
      BinaryWriter writer = new BinaryWriter(indexStream);
      writer.Write(INT_CacheVersion);
      writer.Flush();
    }
  }
}
