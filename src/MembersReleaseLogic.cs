/*
 * Release predicates that decide from a member's last access time whether to free it. Each one
 * returns false for a priority that is not a MembersAccessPriority, and none reads the type
 * argument or the access count.
 */
namespace DevExpress.SolriNex.StructuralParser
{
	public class MembersReleaseLogic
	{
		private const int INT_MembersNotUsed = 50;
		private const int INT_MembersFrequentlyUsed = 1000;
		private const int INT_MembersAverageUsed = 500;
		private const long FrequentAccess = 300000000; // 30 sec
		private const long AverageAccess = 600000000; // 60 sec

		/// <summary>
		/// currentTime must be in DateTime ticks; a last access at tick 0 and a currentTime of
		/// 300000001 releases, while 300000000 does not.
		/// </summary>
		public static bool ReleaseAllLogic(ICachedMemberType type, IPriority priority, long currentTime)
		{
			MembersAccessPriority accessPriority = priority as MembersAccessPriority;
			if (accessPriority == null)
				return false;
			return currentTime - accessPriority.LastAccessTime > FrequentAccess;
		}

		/// <summary>
		/// Same test with the 60-second limit, 600000000 ticks.
		/// </summary>
		public static bool ReleaseUnusedLogic(ICachedMemberType type, IPriority priority, long currentTime)
		{
			MembersAccessPriority accessPriority = priority as MembersAccessPriority;
			if (accessPriority == null)
				return false;
			return currentTime - accessPriority.LastAccessTime > AverageAccess;
		}

		public static bool ReleaseNotOftenUsedLogic(ICachedMemberType type, IPriority priority, long currentTime)
		{
			MembersAccessPriority accessPriority = priority as MembersAccessPriority;
			if (accessPriority == null)
				return false;
			return currentTime - accessPriority.LastAccessTime > AverageAccess;
		}

		public static bool ReleaseAllExceptMostPopularLogic(ICachedMemberType type, IPriority priority, long currentTime)
		{
			MembersAccessPriority accessPriority = priority as MembersAccessPriority;
			if (accessPriority == null)
				return false;
			return currentTime - accessPriority.LastAccessTime > FrequentAccess;
		}
	}
}
