/*
 * Exposes two fixed camera shake presets on the CameraEffects singleton, a lighter one and a
 * heavier one.
 */
namespace DiskCardGame
{
	public class FirstPersonKeyframeEvents : ManagedBehaviour
	{
		public void LightCameraShake()
		{
			Singleton<CameraEffects>.Instance.Shake(0.3f, 0.2f);
		}

		public void HeavyCameraShake()
		{
			Singleton<CameraEffects>.Instance.Shake(0.5f, 0.3f);
		}
	}
}
