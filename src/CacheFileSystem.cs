/*
 * Stores named blobs in one data file as chains of clusters, each holding 504 data bytes followed
 * by the 8-byte offset of the next cluster, with -1 ending a chain. A CacheFileTable kept in a
 * separate index file maps each name to its byte size and first cluster. Freed clusters form one
 * more chain, whose head and count live in a reserved table entry. A named Mutex derived from the
 * index path wraps construction, Read, Write and Close, so processes opening the same files take
 * turns. Read and Write reload the affected index entries before touching data, because another
 * process may have changed them.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Threading;
using System.Text;

namespace DevExpress.SolriNex.StructuralParser
{
  public class CacheFileSystem
  {
    /// <summary>
    /// Data bytes per cluster; the 8-byte link follows, so clusters lie 512 bytes apart in the data
    /// file.
    /// </summary>
    private const int INT_ClusterDataSize = 504;
    /// <summary>
    /// Also serves as the start cluster of a file with no data and the head of an empty free list.
    /// </summary>
    private const int INT_EOF = -1; // last file offset

    private string _StorageFileName;
    private string _IndexFileName; // meta info file
    private CacheFileTable _Files;
    private Stream _DataStream; // file storage
    private Stream _IndexStream; // meta info file
    /// <summary>
    /// System-wide named mutex, shared by every instance and process that opens the same index
    /// path.
    /// </summary>
    private Mutex _FileMutex;

    public CacheFileSystem(string storageFileName, string indexFileName)
    {
      _StorageFileName = storageFileName;
      _IndexFileName = indexFileName;
      _FileMutex = CreateMutex(indexFileName);
      InitStreams();
    }

    private FileStream GetIndexStream()
    {
      return new FileStream(_IndexFileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
    }

    private Stream GetDataStream()
    {
      _DataStream = new FileStream(_StorageFileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite, 512, FileOptions.RandomAccess);
      return _DataStream;
    }

    private void CreateStreams()
    {
      _DataStream = GetDataStream();
      _IndexStream = GetIndexStream();
    }

    private void DeleteStreamFiles()
    {
      File.Delete(_IndexFileName);
      File.Delete(_StorageFileName);
    }

    private void CloseStreams()
    {
      _DataStream.Close();
      _IndexStream.Close();
    }

    /// <summary>
    /// On a version mismatch both files are closed, deleted, recreated empty and stamped with the
    /// current version before the table loads; all of this runs under the mutex so no other process
    /// sees half-built files.
    /// </summary>
    private void InitStreams()
    {
      _FileMutex.WaitOne();
      try
      {
        CreateStreams();
        if (!CacheUtils.CheckVersion(_IndexStream))
        {
          CloseStreams();
          DeleteStreamFiles();
          CreateStreams();
          CacheUtils.WriteCacheVersion(_IndexStream);
        }

        _Files = new CacheFileTable(_IndexStream);
      }
      finally
      {
        _FileMutex.ReleaseMutex();
      }
    }

    /// <summary>
    /// Turns separators into '?' so the whole path forms one flat mutex name; on Windows,
    /// C:\cache\idx becomes C??cache?idx.
    /// </summary>
    private string ReplacePathCharacters(string fileName)
    {
      StringBuilder builder = new StringBuilder(fileName);
      builder.Replace(Path.AltDirectorySeparatorChar, '?');
      builder.Replace(Path.DirectorySeparatorChar, '?');
      builder.Replace(Path.PathSeparator, '?');
      builder.Replace(Path.VolumeSeparatorChar, '?');
      return builder.ToString();
    }

    private string GetMutexName(string fileName)
    {
      string name = "CacheFileSystem-" + ReplacePathCharacters(fileName);
      // Names longer than 260 characters are cut to the first 260.
      if (name.Length > 260)
        name = name.Substring(0, 260);
      return name;
    }

    private Mutex CreateMutex(string fileName)
    {
      return new Mutex(false, GetMutexName(fileName));
    }

    /// <summary>
    /// Example: 1000 bytes gives (1000 + 503) / 504 = 2 clusters, 504 bytes gives 1 and 1008
    /// gives 2.
    /// </summary>
    private int GetClusterCount(long fileDataLength)
    {
      // An empty file takes no clusters and is stored with start cluster -1.
      if (fileDataLength == 0)
        return 0;
      else
        return (int)((fileDataLength + INT_ClusterDataSize - 1) / INT_ClusterDataSize);
    }

    /// <summary>
    /// Reads from the stream's current position but sizes the chunks from Length, so fileData must
    /// be at its start. Every chunk but the last is a full 504 bytes; for 1000 bytes the chunks are
    /// 504 and 1000 - 504 = 496.
    /// </summary>
    private List<byte[]> SplitFileDataByClusters(Stream fileData)
    {
      List<byte[]> dataList = new List<byte[]>();
      byte[] data;
      long fileDataLength = fileData.Length;
      if (fileDataLength == 0)
        return dataList;

      int clusterCount = GetClusterCount(fileDataLength);
      for (int i = 0; i < clusterCount - 1; i++)
      {
        data = new byte[INT_ClusterDataSize];
        fileData.Read(data, 0, INT_ClusterDataSize);
        dataList.Add(data);
      }

      int lastClusterLength = (int)fileDataLength - (clusterCount - 1) * INT_ClusterDataSize;
      data = new byte[lastClusterLength];
      fileData.Read(data, 0, lastClusterLength);
      dataList.Add(data);
      return dataList;
    }

    /// <summary>
    /// Seeks only when the position differs, so back-to-back cluster writes skip the seek.
    /// </summary>
    private void SetStreamPosition(long currentOffset)
    {
      if (currentOffset != _DataStream.Position)
        _DataStream.Seek(currentOffset, SeekOrigin.Begin);
    }

    /// <summary>
    /// A short last chunk is zero-padded to 504 bytes so its link always lands at cluster + 504.
    /// </summary>
    private void WriteDataBuffer(List<byte[]> clusteredData, int i)
    {
      byte[] data = clusteredData[i];
      int dataCount = data.Length;
      _DataStream.Write(data, 0, dataCount);
      if (dataCount < INT_ClusterDataSize) // Write empty bytes to fill cluster completely
      {
        int emptyDataSize = INT_ClusterDataSize - dataCount;
        byte[] emptyData = new byte[emptyDataSize];
        _DataStream.Write(emptyData, 0, emptyDataSize);
      }
    }


    private void WriteOffset(long nextOffset)
    {
      _DataStream.Write(BitConverter.GetBytes(nextOffset), 0, 8);
    }

    /// <summary>
    /// Callers first place the stream at cluster + 504, either by seeking or by having just read or
    /// written that cluster's data.
    /// </summary>
    private long ReadNextOffset()
    {
      byte[] buffer = new byte[8];
      _DataStream.Read(buffer, 0, 8);
      return BitConverter.ToInt64(buffer, 0);
    }


    /// <summary>
    /// Returns the cluster offsets the new content will use, in chain order, and updates the free
    /// list to match. If the count is unchanged, the old chain is reused as is; if it shrinks, the
    /// tail goes to the free list. If it grows, clusters are taken from the head of the free chain
    /// and then appended at the data file end. Example: 1 old cluster, 4 needed and 1 free gives
    /// the old cluster, the free one, then Length and Length + 512.
    /// </summary>
    private ClusterList AllocateClusters(string fileName, Stream fileData)
    {
      long currentStartCluster = _Files.GetStartCluster(fileName);
      long currentFileDataSize;
      int freeClustersCount = (int)_Files.GetFreeClustersCount();
      int currentClusterCount, newClusterCount;
      if (currentStartCluster == INT_EOF)
      {
        currentFileDataSize = -1;
        currentClusterCount = 0;
      }
      else
      {
        currentFileDataSize = _Files.GetFileSize(fileName);
        currentClusterCount = GetClusterCount(currentFileDataSize);
      }

      ClusterList clusters = new ClusterList();

      newClusterCount = GetClusterCount(fileData.Length);
      if (newClusterCount == currentClusterCount)
        return ReadFileClusters(currentStartCluster);
      else if (newClusterCount < currentClusterCount)
      {
        int clustersToRemove = currentClusterCount - newClusterCount;
        ClusterList currentClusters = ReadFileClusters(currentStartCluster);
        clusters.AddRange(currentClusters.GetRange(0, newClusterCount));
        AddToFreeClusters(currentClusters.GetRange(newClusterCount, clustersToRemove));
        return clusters;
      }
      else if (newClusterCount > currentClusterCount)
      {
        clusters.AddRange(ReadFileClusters(currentStartCluster));
        int clustersToAllocate = newClusterCount - currentClusterCount;
        ClusterList freeClusters = ReadFileClusters(_Files.GetStartFreeCluster());
        if (clustersToAllocate < freeClustersCount)
        {
          clusters.AddRange(freeClusters.GetRange(0, clustersToAllocate));
          SetFreeClusters(freeClusters.GetRange(clustersToAllocate, freeClustersCount - clustersToAllocate));
          return clusters;
        }

        clusters.AddRange(freeClusters);
        ClearFreeClusters();
        clustersToAllocate -= freeClustersCount;
        // New clusters start at the current end of the data file; Write fills them in later and so
        // grows the file.
        long nextFreeCluster = _DataStream.Length;
        for (int i = 0; i < clustersToAllocate; i++)
        {
          clusters.Add(nextFreeCluster);
          nextFreeCluster += INT_ClusterDataSize + sizeof(Int64);
        }

        return clusters;
      }
      return clusters;
    }

    /// <summary>
    /// Resets the free entry to count 0 and head -1 without touching any cluster links.
    /// </summary>
    private void ClearFreeClusters()
    {
      int freeClustersCount = (int)_Files.GetFreeClustersCount();
      if (freeClustersCount != 0)
        _Files.UpdateFreeClusterInfo(_IndexStream, 0, INT_EOF);
    }

    /// <summary>
    /// Prepends the released clusters to the free chain. They come from the tail of a file chain,
    /// so they are already linked in order and end at -1. Their last link is repointed at the old
    /// head, and list[0] becomes the new head.
    /// </summary>
    private void AddToFreeClusters(List<long> list)
    {
      long currentFreeCluster = _Files.GetStartFreeCluster();
      long freeClustersCount = _Files.GetFreeClustersCount();
      if (currentFreeCluster == INT_EOF || freeClustersCount == 0)
      {
        _Files.UpdateFreeClusterInfo(_IndexStream, list.Count, list[0]);
        return;
      }

      long lastListCluster = list[list.Count - 1];
      SetStreamPosition(lastListCluster + INT_ClusterDataSize);
      WriteOffset(currentFreeCluster);
      _Files.UpdateFreeClusterInfo(_IndexStream, freeClustersCount + list.Count, list[0]);
    }

    /// <summary>
    /// The remaining free clusters keep their existing links, so recording the new head and count
    /// is enough.
    /// </summary>
    private void SetFreeClusters(List<long> list)
    {
      _Files.UpdateFreeClusterInfo(_IndexStream, list.Count, list[0]);
    }

    /// <summary>
    /// Follows links from startCluster, reading each link at cluster + 504, until -1; a start of -1
    /// gives an empty list.
    /// </summary>
    private ClusterList ReadFileClusters(long startCluster)
    {
      ClusterList clusters = new ClusterList();
      if (startCluster == INT_EOF)
        return clusters;

      clusters.Add(startCluster);
      SetStreamPosition(startCluster + INT_ClusterDataSize);
      long nextCluster = ReadNextOffset();
      while (nextCluster != INT_EOF)
      {
        clusters.Add(nextCluster);
        SetStreamPosition(nextCluster + INT_ClusterDataSize);
        nextCluster = ReadNextOffset();
      }

      return clusters;
    }

    /// <summary>
    /// Returns null for an unknown name and an empty stream for a name with no clusters. Otherwise
    /// it joins each cluster's 504 data bytes and cuts the result to the recorded size, dropping
    /// the last cluster's padding. For example, a 1000-byte file reads 1008 bytes and is trimmed to
    /// 1000.
    /// </summary>
    public Stream Read(string fileName)
    {
      _FileMutex.WaitOne();
      try
      {
        // Reloads this name's entry, or the whole table when the name is new and the index length
        // has changed, so writes from other processes are visible.
        _Files.UpdateTable(_IndexStream, fileName, false);
        if (!_Files.Contains(fileName))
          return null;

        long startCluster = _Files.GetStartCluster(fileName);
        if (startCluster == INT_EOF)
          return new MemoryStream();

        MemoryStream stream = new MemoryStream();
        byte[] buffer = new byte[INT_ClusterDataSize];
        while (startCluster != INT_EOF)
        {
          SetStreamPosition(startCluster);
          int bytesRead = _DataStream.Read(buffer, 0, INT_ClusterDataSize);
          stream.Write(buffer, 0, bytesRead);
          // Reading 504 data bytes leaves the stream at this cluster's link, so no seek is needed
          // here.
          startCluster = ReadNextOffset();
        }

        stream.Seek(0, SeekOrigin.Begin);
        stream.SetLength(_Files.GetFileSize(fileName));
        return stream;
      }
      finally
      {
        _FileMutex.ReleaseMutex();
      }
    }

    public void Write(string fileName, Stream fileData)
    {
      _FileMutex.WaitOne();
      try
      {
        // Also reloads the free-list entry, because AllocateClusters reads and changes it.
        _Files.UpdateTable(_IndexStream, fileName, true);
        ClusterList clusters = AllocateClusters(fileName, fileData);
        long startCluster = INT_EOF;
        if (clusters.Count > 0)
          startCluster = clusters[0];

        // The index is updated before the data is written; empty fileData is recorded with start
        // -1 and gets no clusters.
        _Files.UpdateFileInfo(_IndexStream, fileName, fileData.Length, startCluster);
        List<byte[]> clusteredData = SplitFileDataByClusters(fileData);
        int clusterCount = clusteredData.Count;
        long currentOffset = startCluster;
        long nextOffset = -1;
        // Each cluster is written with its data and the offset of the next listed cluster, the
        // last with -1, so links left from earlier chains are overwritten.
        for (int i = 0; i < clusterCount; i++)
        {
          currentOffset = clusters[i];
          if (i < clusterCount - 1)
            nextOffset = clusters[i + 1];
          else
            nextOffset = INT_EOF;

          SetStreamPosition(currentOffset);
          WriteDataBuffer(clusteredData, i);
          WriteOffset(nextOffset);
        }

        _DataStream.Flush();
      }
      finally
      {
        _FileMutex.ReleaseMutex();
      }
    }

    /// <summary>
    /// After Close the mutex is disposed and the instance can no longer be used.
    /// </summary>
    public void Close()
    {
      _FileMutex.WaitOne();
      try
      {
        _DataStream.Close();
        _IndexStream.Close();
      }
      finally
      {
        _FileMutex.ReleaseMutex();
        _FileMutex.Close();
      }
    }

    /// <summary>
    /// Consults only the in-memory table without reloading the index, so names added by another
    /// process since the last reload are not found.
    /// </summary>
    public bool FileExists(string fileName)
    {
      return _Files.Contains(fileName);
    }
  }
}
