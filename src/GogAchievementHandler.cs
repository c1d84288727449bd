/*
 * Connects the game's achievement calls to the Galaxy SDK. Initialize waits until the Galaxy user
 * is logged on and then requests that user's stats and achievements. Unlock sets one achievement
 * and stores it. Galaxy errors are caught and logged, not rethrown.
 */
using Galaxy.Api;
using UnityEngine;

public class GogAchievementHandler : AchievementPlatformHandler
{
	public override void Initialize()
	{
		try
		{
			// Passes RequestAchievements as a callback, so the stats request runs only after the
			// logon condition holds.
			CustomCoroutine.WaitOnConditionThenExecute(() => GalaxyInstance.User().IsLoggedOn(), RequestAchievements);
		}
		catch (GalaxyInstance.Error error)
		{
			Debug.Log(error);
		}
	}

	private void RequestAchievements()
	{
		Debug.Log("Requesting Stats and Achievements");
		try
		{
			GalaxyInstance.Stats().RequestUserStatsAndAchievements();
		}
		catch (GalaxyInstance.Error error)
		{
			Debug.LogWarning("Achievements definitions could not be retrieved for reason: " + error);
		}
	}

	public override void Unlock(Achievement achievementID)
	{
		try
		{
			// The achievement key is the enum member's name, so each Achievement name must equal
			// the key defined for the game on the Galaxy side.
			GalaxyInstance.Stats().SetAchievement(achievementID.ToString());
			GalaxyInstance.Stats().StoreStatsAndAchievements();
			Debug.Log("GOG Achievement Unlocked: " + achievementID.ToString());
		}
		catch (GalaxyInstance.Error error)
		{
			Debug.LogWarning("Achievement " + achievementID.ToString() + " could not be unlocked for reason: " + error);
		}
	}
}
