/// <summary>
/// A full-screen effect found through ScreenEffectsLayer.GetEffect. SetIntensity drives it; each
/// effect says whether the second value is a duration or a speed.
/// </summary>
public abstract class ScreenEffect : ManagedBehaviour
{
    public abstract void SetIntensity(float intensity, float transitionDuration);
}
