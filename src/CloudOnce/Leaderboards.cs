/*
 * Keeps four leaderboard objects, each created once by a static readonly initializer and handed
 * out by a read-only property, so every caller gets the same object; the string passed to each
 * constructor is that board's id.
 */
namespace CloudOnce
{
	/// <summary>
	/// One leaderboard per level (samurai, zombie, hero) and one for the total score.
	/// </summary>
	public static class Leaderboards
	{
		private static readonly UnifiedLeaderboard s_samurai = new UnifiedLeaderboard("samurai");
		public static UnifiedLeaderboard samurai { get { return s_samurai; } }

		private static readonly UnifiedLeaderboard s_zombie = new UnifiedLeaderboard("zombie");
		public static UnifiedLeaderboard zombie { get { return s_zombie; } }

		private static readonly UnifiedLeaderboard s_hero = new UnifiedLeaderboard("hero");
		public static UnifiedLeaderboard hero { get { return s_hero; } }

		private static readonly UnifiedLeaderboard s_totalScore = new UnifiedLeaderboard("totalScore");
		public static UnifiedLeaderboard totalScore { get { return s_totalScore; } }
	}
}
