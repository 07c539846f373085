/*
 * Exercises CacheFileSystem, which stores named blobs in a data file of 512-byte clusters plus an
 * index file, and CacheFileTable, which reads and writes that index. Each test gets its own
 * temporary folder, because xUnit builds a new instance per test and Dispose deletes the folder
 * recursively. The Write helper records the bytes it stores in _Expected and returns the data file
 * length, so tests can assert on cluster reuse and growth. AssertAllReadBack then reads every
 * recorded name back, also after the cache is closed and reopened.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace DevExpress.SolriNex.StructuralParser.Tests
{
  public class CacheFileSystemTests : IDisposable
  {
    private const int INT_ClusterSize = 512;
    private string _Folder = Path.Combine(Path.GetTempPath(), "cfs-" + Guid.NewGuid().ToString("N"));
    private Dictionary<string, byte[]> _Expected = new Dictionary<string, byte[]>();

    public CacheFileSystemTests()
    {
      Directory.CreateDirectory(_Folder);
    }

    public void Dispose()
    {
      Directory.Delete(_Folder, true);
    }

    private string DataPath { get { return Path.Combine(_Folder, "cache.dat"); } }
    private string IndexPath { get { return Path.Combine(_Folder, "cache.idx"); } }

    private CacheFileSystem Open()
    {
      return new CacheFileSystem(DataPath, IndexPath);
    }

    private long Write(CacheFileSystem cache, string name, int size)
    {
      byte[] data = new byte[size];
      // Bytes depend on position and on the name's first character, so each blob differs; the byte
      // cast wraps, so i = 40 with 'a' (97) gives 377, stored as 121. Names must not be empty.
      for (int i = 0; i < size; i++)
        data[i] = (byte)(i * 7 + name[0]);
      _Expected[name] = data;
      cache.Write(CacheUtils.GetHashedFileName(name), new MemoryStream(data));
      // The assertions rely on the data file length being current as soon as cache.Write returns.
      return new FileInfo(DataPath).Length;
    }

    private void AssertAllReadBack(CacheFileSystem cache)
    {
      foreach (KeyValuePair<string, byte[]> pair in _Expected)
      {
        Assert.True(cache.FileExists(CacheUtils.GetHashedFileName(pair.Key)));
        Assert.Equal(pair.Value, ((MemoryStream)cache.Read(CacheUtils.GetHashedFileName(pair.Key))).ToArray());
      }
      // A name never written must be absent, and Read must give null for it.
      Assert.False(cache.FileExists(CacheUtils.GetHashedFileName("unknown")));
      Assert.Null(cache.Read(CacheUtils.GetHashedFileName("unknown")));
    }

    [Fact]
    public void Write_FilesOfSeveralSizes_ReadBackAlsoAfterReopen()
    {
      CacheFileSystem cache = Open();
      Write(cache, "a", 10);
      Write(cache, "b", 1000);
      Write(cache, "c", 1500);
      Write(cache, "e", 0);
      AssertAllReadBack(cache);
      cache.Close();

      cache = Open();
      AssertAllReadBack(cache);
      cache.Close();
    }

    [Fact]
    public void Overwrite_ReusesFreedClustersBeforeGrowingDataFile()
    {
      CacheFileSystem cache = Open();
      Write(cache, "a", 10);
      Write(cache, "b", 1000);
      // Since 504 bytes fill one cluster (see the next test), 10, 1000 and 1500 bytes take 1, 2
      // and 3 clusters: six in all.
      Assert.Equal(6 * INT_ClusterSize, Write(cache, "c", 1500));
      Assert.Equal(6 * INT_ClusterSize, Write(cache, "c", 100)); // frees 2 into an empty free list
      // The three clusters fit only if a's old cluster is reused along with the two free ones;
      // otherwise the file would grow past six.
      Assert.Equal(6 * INT_ClusterSize, Write(cache, "a", 1200)); // needs all 2 free clusters
      Write(cache, "b", 0); // frees 2
      Write(cache, "a", 10); // frees 2 more, prepended to the free list
      Assert.Equal(6 * INT_ClusterSize, Write(cache, "d", 10)); // takes 1 of 4
      Assert.Equal(6 * INT_ClusterSize, Write(cache, "e", 1500)); // takes the last 3
      Assert.Equal(8 * INT_ClusterSize, Write(cache, "f", 600)); // none free: appends 2
      AssertAllReadBack(cache);
      cache.Close();

      cache = Open();
      AssertAllReadBack(cache);
      // After reopening, no cluster is free, so 1000 bytes append two clusters and the file
      // reaches ten.
      Assert.Equal(10 * INT_ClusterSize, Write(cache, "g", 1000));
      cache.Close();
    }

    [Fact]
    public void Write_FullClusters_TakeNoEmptyCluster()
    {
      CacheFileSystem cache = Open();
      // 504 and 1008 bytes fill exactly one and two clusters, which checks that no extra empty
      // cluster is taken at the boundary.
      Assert.Equal(INT_ClusterSize, Write(cache, "a", 504));
      Assert.Equal(3 * INT_ClusterSize, Write(cache, "b", 1008));
      Assert.Equal(3 * INT_ClusterSize, Write(cache, "b", 504)); // frees 1
      Assert.Equal(3 * INT_ClusterSize, Write(cache, "c", 504)); // reuses it
      AssertAllReadBack(cache);
      cache.Close();
    }

    [Fact]
    public void Index_ReloadedRecordKeepsName_CutLastRecordIsDropped()
    {
      MemoryStream index = new MemoryStream();
      CacheFileTable table = new CacheFileTable(index);
      string name = CacheUtils.GetHashedFileName("a");
      // Builds one record in memory with size 10 and last argument 0, marks it in the table and
      // writes it; a second table read from the same stream must report size 10.
      table.UpdateFileInfo(index, name, 10, 0);
      table.UpdateTable(index, name, true);
      table.Write(index);
      Assert.Equal(10, new CacheFileTable(index).GetFileSize(name));

      CacheFileSystem cache = Open();
      Write(cache, "a", 10);
      Write(cache, "b", 10);
      cache.Close();
      // Cutting the last byte leaves b's record incomplete, so reopening must keep a and drop b.
      using (FileStream stream = File.OpenWrite(IndexPath))
        stream.SetLength(stream.Length - 1);
      _Expected.Remove("b");
      cache = Open();
      AssertAllReadBack(cache);
      Assert.False(cache.FileExists(CacheUtils.GetHashedFileName("b")));
      cache.Close();
    }

    [Fact]
    public void Reopen_WithOtherVersionIndex_StartsEmpty()
    {
      CacheFileSystem cache = Open();
      Write(cache, "a", 1000);
      cache.Close();
      byte[] index = File.ReadAllBytes(IndexPath);
      // Overwrites the index's leading four bytes with another value, which the test name treats
      // as a different version.
      BitConverter.GetBytes(12345).CopyTo(index, 0);
      File.WriteAllBytes(IndexPath, index);

      cache = Open();
      Assert.False(cache.FileExists(CacheUtils.GetHashedFileName("a")));
      Assert.Null(cache.Read(CacheUtils.GetHashedFileName("a")));
      // The data file is emptied as well, and a write afterwards must still read back.
      Assert.Equal(0, new FileInfo(DataPath).Length);
      _Expected.Clear();
      Write(cache, "b", 10);
      AssertAllReadBack(cache);
      cache.Close();
    }
  }
}
