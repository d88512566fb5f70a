/*
 * Tests GameManager.RankCalc, which maps the static score to a rank label and number and unlocks
 * that band's achievement. The theory checks scores at the edges of several bands.
 */
using CloudOnce;
using UnityEngine;
using Xunit;

public class RankTests : Fresh
{
	[Fact]
	public void RankCalcGivesTheBandAndUnlocksItsAchievement ()
	{
		// Only the static score needs setting; the component is created directly, without a scene.
		var gm = new GameObject ("GM").AddComponent<GameManager> ();
		GameManager.score = 250;
		gm.RankCalc ();
		Assert.Equal (("Veteran", "9"), (GameManager.rankLabel, GameManager.rankNo));
		Assert.True (Achievements.veteran.IsUnlocked);
		Assert.False (Achievements.expert.IsUnlocked);
		GameManager.score = 1000;
		gm.RankCalc ();
		Assert.Equal (("Legend", "1"), (GameManager.rankLabel, GameManager.rankNo));
	}

	/// <summary>
	/// Each pair of cases sits on either side of a band edge, for example 9 gives Rookie and 10
	/// gives Novice.
	/// </summary>
	[Theory]
	[InlineData (9, "Rookie", "16")]
	[InlineData (10, "Novice", "15")]
	[InlineData (49, "Trainee", "12")]
	[InlineData (50, "Skilled", "11")]
	[InlineData (100, "Expert", "10")]
	[InlineData (999, "Invincible", "2")]
	public void RankBandsChangeAtTheirBounds (int score, string label, string number)
	{
		GameManager.score = score;
		new GameObject ("GM").AddComponent<GameManager> ().RankCalc ();
		Assert.Equal ((label, number), (GameManager.rankLabel, GameManager.rankNo));
	}
}
