/*
 * Three groups of tests. FileSignature round-trips through a stream and a cache file, and its
 * Match tells changed files from unchanged ones. The read-only collections' shared Empty instances
 * ignore writes without throwing. The MembersReleaseLogic rules decide release from idle time
 * measured on a MembersAccessPriority. FileSignatureTests gives each test its own uniquely named
 * temp folder, and xUnit calls Dispose after each test, which deletes that folder recursively.
 */
using System;
using System.IO;
using Xunit;

namespace DevExpress.SolriNex.StructuralParser.Tests
{
  public class FileSignatureTests : IDisposable
  {
    /// <summary>
    /// The "N" format gives 32 hex digits without hyphens, so concurrent runs never share a folder.
    /// </summary>
    private string _Folder = Path.Combine(Path.GetTempPath(), "sig-" + Guid.NewGuid().ToString("N"));

    public FileSignatureTests()
    {
      Directory.CreateDirectory(_Folder);
    }

    public void Dispose()
    {
      Directory.Delete(_Folder, true);
    }

    [Fact]
    public void WriteThenRead_ThroughStreamAndCacheFile_Matches()
    {
      string source = Path.Combine(_Folder, "a.cs");
      File.WriteAllText(source, "class A {}");
      FileSignature signature = new FileSignature(source);
      MemoryStream stream = new MemoryStream();
      signature.Write(new BinaryWriter(stream));
      // The stream must be rewound before reading, or the reader would start at its end.
      stream.Position = 0;
      Assert.True(signature.Match(FileSignature.Read(new BinaryReader(stream))));

      string cacheFile = Path.Combine(_Folder, "a.cache");
      // The same bytes are written to disk to exercise the path overload of Read. A cache path
      // that does not exist gives null rather than an exception.
      File.WriteAllBytes(cacheFile, stream.ToArray());
      Assert.True(signature.Match(FileSignature.Read(cacheFile)));
      Assert.Null(FileSignature.Read(Path.Combine(_Folder, "missing.cache")));
    }

    [Fact]
    public void Match_TellsChangedFromUnchanged()
    {
      string source = Path.Combine(_Folder, "a.cs");
      File.WriteAllText(source, "class A {}");
      FileSignature before = new FileSignature(source);
      Assert.True(before.Match(new FileSignature(source)));
      // New content, and so a new length and write time, makes the earlier signature stop
      // matching.
      File.WriteAllText(source, "class A { int B; }");
      Assert.False(before.Match(new FileSignature(source)));

      DateTime time = new DateTime(2020, 1, 1);
      // A difference in the name alone, or in the time by a single tick, is enough to break a
      // match.
      FileSignature signature = new FileSignature("a.cs", 10, time);
      Assert.False(signature.Match(new FileSignature("b.cs", 10, time)));
      Assert.False(signature.Match(new FileSignature("a.cs", 10, time.AddTicks(1))));
    }
  }

  public class ReadOnlyCollectionsTests
  {
    [Fact]
    public void Empty_IsSharedAndStaysEmptyAfterWrites()
    {
      // Empty is a singleton, and Add, the indexer, Remove and Clear all leave it empty.
      ReadOnlyHashtable table = ReadOnlyHashtable.Empty;
      Assert.Same(table, ReadOnlyHashtable.Empty);
      table.Add("k", 1);
      table["k"] = 2;
      table.Remove("k");
      table.Clear();
      Assert.Empty(table);

      ReadOnlyNameValueCollection values = ReadOnlyNameValueCollection.Empty;
      Assert.Same(values, ReadOnlyNameValueCollection.Empty);
      values.Add("k", "v");
      values.Set("k", "v");
      values["k"] = "v";
      values.Remove("k");
      Assert.Empty(values);

      ReadOnlySortedList list = ReadOnlySortedList.Empty;
      Assert.Same(list, ReadOnlySortedList.Empty);
      list.Add("k", 1);
      list["k"] = 2;
      list.Remove("k");
      list.Clear();
      Assert.Empty(list);
      Assert.True(list.IsReadOnly);

      Assert.Same(ReadOnlyStringCollection.Empty, ReadOnlyStringCollection.Empty);
      Assert.Empty(ReadOnlyStringCollection.Empty);
    }
  }

  public class MembersReleaseLogicTests
  {
    /// <summary>
    /// An IPriority that is not a MembersAccessPriority.
    /// </summary>
    private class OtherPriority : IPriority
    {
    }

    /// <summary>
    /// Each row gives idle ticks at 100 ns each. At exactly 30 s nothing is released. One tick more
    /// releases under the two release-all rules. The unused and not-often-used rules wait until
    /// past 60 s.
    /// </summary>
    [Theory]
    [InlineData(300000000, false, false)] // 30 s
    [InlineData(300000001, true, false)]
    [InlineData(600000000, true, false)] // 60 s
    [InlineData(600000001, true, true)]
    public void Rules_ReleaseAfterTheirIdleTime(long idleTicks, bool after30s, bool after60s)
    {
      MembersAccessPriority priority = new MembersAccessPriority();
      // Time is measured from the fresh priority's own LastAccessTime, so the idle time is exactly
      // idleTicks.
      long now = priority.LastAccessTime + idleTicks;
      Assert.Equal(after30s, MembersReleaseLogic.ReleaseAllLogic(null, priority, now));
      Assert.Equal(after30s, MembersReleaseLogic.ReleaseAllExceptMostPopularLogic(null, priority, now));
      Assert.Equal(after60s, MembersReleaseLogic.ReleaseUnusedLogic(null, priority, now));
      Assert.Equal(after60s, MembersReleaseLogic.ReleaseNotOftenUsedLogic(null, priority, now));
    }

    [Fact]
    public void Rules_KeepOtherPriorities()
    {
      OtherPriority priority = new OtherPriority();
      // Even at long.MaxValue, a priority of another type is never released by these rules.
      Assert.False(MembersReleaseLogic.ReleaseAllLogic(null, priority, long.MaxValue));
      Assert.False(MembersReleaseLogic.ReleaseUnusedLogic(null, priority, long.MaxValue));
      Assert.False(MembersReleaseLogic.ReleaseNotOftenUsedLogic(null, priority, long.MaxValue));
      Assert.False(MembersReleaseLogic.ReleaseAllExceptMostPopularLogic(null, priority, long.MaxValue));
    }
  }
}
