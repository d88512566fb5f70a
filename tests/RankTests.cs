using CloudOnce;
using UnityEngine;
using Xunit;

public class RankTests : Fresh
{
	[Fact]
	public void RankCalcGivesTheBandAndUnlocksItsAchievement ()
	{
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
}
