/*
 * Mirrors the index file's records in memory, as a list in file order plus a map from name to
 * position, and writes changes back to record n at 4 + n * 25, after a 4-byte header. A reserved
 * entry keyed by a hashed constant tracks free clusters: its size field holds their count and its
 * start field the chain head. New names are appended with their full record, while existing names
 * have only their size and start cluster rewritten. UpdateTable pulls in changes other processes
 * made to the shared file.
 */
using System.IO;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
  public class CacheFileTable
  {
    private List<CacheFileInfo> _FileInfoList;
    private Dictionary<string, int> _FileInfoPositions;
    /// <summary>
    /// Key of the free-cluster entry; the constructor adds it with count 0 and head -1 when the
    /// index lacks it.
    /// </summary>
    private string STR_FreeClusters = CacheUtils.GetHashedFileName("FREE_CLUSTERS                   ");

    public CacheFileTable(Stream indexStream)
    {
      _FileInfoList = new List<CacheFileInfo>();
      _FileInfoPositions = new Dictionary<string, int>();
      Read(indexStream);
      InitializeFreeClusters(indexStream);
    }

    private void InitializeFreeClusters(Stream stream)
    {
      if (!Contains(STR_FreeClusters))
        Add(stream, STR_FreeClusters, 0, -1);
    }

    /// <summary>
    /// The new index equals the old Count, so the record is written right after every existing
    /// record on disk.
    /// </summary>
    private void Add(Stream stream, string fileName, long fileSize, long startCluster)
    {
      CacheFileInfo info = new CacheFileInfo(fileName, fileSize, startCluster);
      int index = _FileInfoList.Count;
      _FileInfoList.Add(info);
      _FileInfoPositions.Add(fileName, index);
      Write(stream, index, info, false);
    }

    public long GetStartFreeCluster()
    {
      return GetStartCluster(STR_FreeClusters);
    }

    /// <summary>
    /// Record n starts at 4 + n * 25, and skipFileName adds 9 to reach the numbers; for example,
    /// the numbers of record 2 start at 4 + 50 + 9 = 63.
    /// </summary>
    private void SetStreamPosition(Stream stream, int fileInfoIndex, bool skipFileName)
    {
      long offset = fileInfoIndex * CacheFileInfo.INT_FileInfoSize + sizeof(int);
      if (skipFileName)
        offset += CacheFileInfo.INT_FileNameSize;
      if (stream.Position != offset)
        stream.Seek(offset, SeekOrigin.Begin);
    }

    private CacheFileInfo Read(Stream stream, int fileInfoIndex, bool skipFileName)
    {
      SetStreamPosition(stream, fileInfoIndex, skipFileName);
      CacheFileInfo fileInfo = new CacheFileInfo();
      fileInfo.Read(stream, skipFileName);
      return fileInfo;
    }

    /// <summary>
    /// Unknown names get a new record; known names keep their slot and the name bytes already on
    /// disk.
    /// </summary>
    public void UpdateFileInfo(Stream stream, string fileName, long fileSize, long startCluster)
    {
      if (!Contains(fileName))
      {
        Add(stream, fileName, fileSize, startCluster);
        return;
      }

      int index = _FileInfoPositions[fileName];
      CacheFileInfo info = _FileInfoList[index];
      info.FileSize = fileSize;
      info.StartCluster = startCluster;
      _FileInfoList[index] = info;
      Write(stream, index, info, true);
    }

    public void UpdateFreeClusterInfo(Stream stream, long freeClustersCount, long startCluster)
    {
      UpdateFileInfo(stream, STR_FreeClusters, freeClustersCount, startCluster);
    }

    private void ReloadFileInfo(Stream stream, string fileName)
    {
      int index = _FileInfoPositions[fileName];
      _FileInfoList[index] = Read(stream, index, false);
    }

    private void ReloadFreeClusters(Stream stream)
    {
      ReloadFileInfo(stream, STR_FreeClusters);
    }

    /// <summary>
    /// A name already in memory is reread from its slot. An unknown name causes a full reread only
    /// when the file length differs from the loaded count, meaning records were added elsewhere.
    /// </summary>
    public void UpdateTable(Stream stream, string fileName, bool reloadFreeClusters)
    {
      if (reloadFreeClusters)
        ReloadFreeClusters(stream);
      if (Contains(fileName))
        ReloadFileInfo(stream, fileName);
      else
      {
        if (stream.Length != (_FileInfoList.Count * CacheFileInfo.INT_FileInfoSize + sizeof(int)))
          Read(stream);
      }
    }

    private void Write(Stream stream, int fileInfoIndex, CacheFileInfo fileInfo, bool skipFileName)
    {
      SetStreamPosition(stream, fileInfoIndex, skipFileName);
      fileInfo.Write(stream, skipFileName);
    }

    private int GetRecordsCount(Stream stream)
    {
      // Records follow the 4-byte header; a cut last record is not counted. Example: 4 + 3 * 25 =
      // 79 bytes gives 3, 78 bytes gives 2.
      if (stream.Length == 0)
        return 0;
      else
        return (int)((stream.Length - sizeof(int)) / CacheFileInfo.INT_FileInfoSize);
    }

    public bool Contains(string fileName)
    {
      return _FileInfoPositions.ContainsKey(fileName);
    }

    public long GetStartCluster(string fileName)
    {
      if (!Contains(fileName))
        return -1;
      int index = _FileInfoPositions[fileName];
      return _FileInfoList[index].StartCluster;
    }

    public long GetFileSize(string fileName)
    {
      if (!Contains(fileName))
        return -1;

      int index = _FileInfoPositions[fileName];
      return _FileInfoList[index].FileSize;
    }

    /// <summary>
    /// Rebuilds both collections from scratch; a file of 4 bytes or fewer holds no records, and a
    /// repeated name makes Dictionary.Add throw.
    /// </summary>
    public void Read(Stream stream)
    {
      _FileInfoList.Clear();
      _FileInfoPositions.Clear();
      if (stream.Length <= 4)
        return;

      int fileCount = GetRecordsCount(stream);
      for (int recordNo = 0; recordNo < fileCount; recordNo++)
      {
        CacheFileInfo fileInfo = Read(stream, recordNo, false);
        _FileInfoList.Add(fileInfo);
        _FileInfoPositions.Add(fileInfo.FileName, recordNo);
      }
    }

    /// <summary>
    /// Rewrites every record in full at its own slot.
    /// </summary>
    public void Write(Stream stream)
    {
      for (int i = 0; i < _FileInfoList.Count; i++)
        Write(stream, i, _FileInfoList[i], false);
    }

    public long GetFreeClustersCount()
    {
      return GetFileSize(STR_FreeClusters);
    }
  }
}
