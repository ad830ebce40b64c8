/*
 * Checks that pickups act on the car during a run. Each test starts a run with Play.Ready, places
 * an active pickup from the road manager's pool next to the car, advances frames, and reads the
 * static state in CharacterManager.
 */
using UnityEngine;
using Xunit;

public class PickupTests
{
	[Fact]
	public void DrivingIntoAGemCollectsItOnce ()
	{
		Host host = Play.Ready ();
		int gems = CharacterManager.gem;
		Gem gem = Managers.roadManager.gems [0];
		gem.isActive = true;
		gem.transform.position = Play.Car.position + Vector3.up * 0.3f;
		host.Run ("frames 30");
		Assert.Equal (gems + 1, CharacterManager.gem);
		Assert.Equal (1, CharacterManager.lastGemCollected);
		Assert.Equal (gems + 1, PlayerPrefs.GetInt ("Gem"));
		Assert.Equal ((gems + 1).ToString (), Managers.missionManager.gemText.text);
		Assert.Equal ("Disappear", gem.anim.lastTrigger);

		// Putting the same gem back on the car must leave the count at gems + 1, so a gem is
		// collected only once.
		gem.transform.position = Play.Car.position + Vector3.up * 0.3f;
		host.Run ("frames 30");
		Assert.Equal (gems + 1, CharacterManager.gem);
	}

	// Under the shield a wall hit steps the car back; protectTime after the first hit, the next one ends the run.
	[Fact]
	public void AShieldOutlastsAHitForProtectTime ()
	{
		Host host = Play.Ready ();
		Shield shield = Managers.roadManager.shields [0];
		shield.isActive = true;
		shield.transform.position = Play.Car.position + Vector3.up * 0.3f;
		host.Run ("frames 30");
		Assert.True (CharacterManager.protectMode);
		Assert.All (RoadManager.allRoads, r => Assert.All (r.allColliders, c => Assert.False (c.isTrigger)));

		Play.Until (host, () => CharacterManager.collideCount > 0);
		Assert.True (CharacterManager.isAlive);
		Assert.True (CharacterManager.justCollided);
		Assert.True (Managers.characterManager.crashParticle.isPlaying);
		int frames = 0;
		// Until calls the condition once per frame, so frames counts the frames from the first hit
		// until the run ends.
		Play.Until (host, () => ++frames > 0 && !CharacterManager.isAlive);
		Assert.False (CharacterManager.protectMode);
		// The frame count is divided by 60 to get seconds. For example, if protectTime were 2, a
		// death after 120 to 150 frames would pass.
		Assert.InRange (frames / 60f, Managers.characterManager.protectTime, Managers.characterManager.protectTime + 0.5f);
	}
}
