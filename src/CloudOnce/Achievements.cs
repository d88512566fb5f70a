/*
 * Holds one shared UnifiedAchievement for each achievement ID. Each one is created from its ID
 * string by the class's static initializer and exposed through a get-only static property of the
 * same name. Callers reach an achievement only through its property, so every use refers to the
 * same object rather than creating a new one.
 */
namespace CloudOnce
{
	/// <summary>
	/// The achievements the game unlocks, by their IDs.
	/// </summary>
	public static class Achievements
	{
		/// <summary>
		/// Every entry follows the same pattern: a private static read-only field built from the
		/// ID, and a property that returns it. The property name always matches the ID string, so a
		/// new entry needs both a field and a property with that same text.
		/// </summary>
		private static readonly UnifiedAchievement s_first = new UnifiedAchievement("first");
		public static UnifiedAchievement first { get { return s_first; } }

		private static readonly UnifiedAchievement s_relentless = new UnifiedAchievement("relentless");
		public static UnifiedAchievement relentless { get { return s_relentless; } }

		private static readonly UnifiedAchievement s_diehard = new UnifiedAchievement("diehard");
		public static UnifiedAchievement diehard { get { return s_diehard; } }

		private static readonly UnifiedAchievement s_vengeance = new UnifiedAchievement("vengeance");
		public static UnifiedAchievement vengeance { get { return s_vengeance; } }

		private static readonly UnifiedAchievement s_unstoppable = new UnifiedAchievement("unstoppable");
		public static UnifiedAchievement unstoppable { get { return s_unstoppable; } }

		private static readonly UnifiedAchievement s_getin = new UnifiedAchievement("getin");
		public static UnifiedAchievement getin { get { return s_getin; } }

		private static readonly UnifiedAchievement s_zombie = new UnifiedAchievement("zombie");
		public static UnifiedAchievement zombie { get { return s_zombie; } }

		private static readonly UnifiedAchievement s_theone = new UnifiedAchievement("theone");
		public static UnifiedAchievement theone { get { return s_theone; } }

		private static readonly UnifiedAchievement s_rookie = new UnifiedAchievement("rookie");
		public static UnifiedAchievement rookie { get { return s_rookie; } }

		private static readonly UnifiedAchievement s_novice = new UnifiedAchievement("novice");
		public static UnifiedAchievement novice { get { return s_novice; } }

		private static readonly UnifiedAchievement s_amateur = new UnifiedAchievement("amateur");
		public static UnifiedAchievement amateur { get { return s_amateur; } }

		private static readonly UnifiedAchievement s_apprentice = new UnifiedAchievement("apprentice");
		public static UnifiedAchievement apprentice { get { return s_apprentice; } }

		private static readonly UnifiedAchievement s_trainee = new UnifiedAchievement("trainee");
		public static UnifiedAchievement trainee { get { return s_trainee; } }

		private static readonly UnifiedAchievement s_skilled = new UnifiedAchievement("skilled");
		public static UnifiedAchievement skilled { get { return s_skilled; } }

		private static readonly UnifiedAchievement s_expert = new UnifiedAchievement("expert");
		public static UnifiedAchievement expert { get { return s_expert; } }

		private static readonly UnifiedAchievement s_veteran = new UnifiedAchievement("veteran");
		public static UnifiedAchievement veteran { get { return s_veteran; } }

		private static readonly UnifiedAchievement s_fanatic = new UnifiedAchievement("fanatic");
		public static UnifiedAchievement fanatic { get { return s_fanatic; } }

		private static readonly UnifiedAchievement s_professional = new UnifiedAchievement("professional");
		public static UnifiedAchievement professional { get { return s_professional; } }

		private static readonly UnifiedAchievement s_specialist = new UnifiedAchievement("specialist");
		public static UnifiedAchievement specialist { get { return s_specialist; } }

		private static readonly UnifiedAchievement s_master = new UnifiedAchievement("master");
		public static UnifiedAchievement master { get { return s_master; } }

		private static readonly UnifiedAchievement s_champion = new UnifiedAchievement("champion");
		public static UnifiedAchievement champion { get { return s_champion; } }

		private static readonly UnifiedAchievement s_elite = new UnifiedAchievement("elite");
		public static UnifiedAchievement elite { get { return s_elite; } }

		private static readonly UnifiedAchievement s_invincible = new UnifiedAchievement("invincible");
		public static UnifiedAchievement invincible { get { return s_invincible; } }

		private static readonly UnifiedAchievement s_legend = new UnifiedAchievement("legend");
		public static UnifiedAchievement legend { get { return s_legend; } }

		private static readonly UnifiedAchievement s_devtip = new UnifiedAchievement("devtip");
		public static UnifiedAchievement devtip { get { return s_devtip; } }

		private static readonly UnifiedAchievement s_sharing = new UnifiedAchievement("sharing");
		public static UnifiedAchievement sharing { get { return s_sharing; } }
	}
}
