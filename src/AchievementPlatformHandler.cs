/// <summary>
/// Passes achievements to a store platform. AchievementManager makes one handler, initializes it
/// once and sends it every unlock.
/// </summary>
public abstract class AchievementPlatformHandler
{
    public abstract void Initialize();

    public abstract void Unlock(Achievement achievementID);
}
