/*
 * Priority record for a cached member: it counts accesses and keeps the DateTime ticks of the last
 * access or reset, which the release rules compare with the current time.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
  public class MembersAccessPriority : IPriority
  {
    private long _LastAccessTime;
    private int _MembersAccessCount;
    public MembersAccessPriority()
    {
      this._MembersAccessCount = 0;
      this._LastAccessTime = DateTime.Now.Ticks;
    }

    public void UpdatePriority()
    {
      this._MembersAccessCount++;
      this._LastAccessTime = DateTime.Now.Ticks;
    }

    public void ResetToDefault()
    {
      this._MembersAccessCount = 0;
      this._LastAccessTime = DateTime.Now.Ticks;
    }

    public int MembersAccessCount
    {
      get { return _MembersAccessCount; }
    }

    public long LastAccessTime
    {
      get { return _LastAccessTime; }
    }

    /// <summary>
    /// Each get returns a new instance with count 0 and the current time.
    /// </summary>
    public IPriority StartPriority
    {
      get { return new MembersAccessPriority(); }
    }
  }
}
