// Stand-in for UnityStandardAssets.ImageEffects.NoiseAndGrain: a film grain camera effect; holds
// its strength.
namespace UnityStandardAssets.ImageEffects
{
    public class NoiseAndGrain : PostEffectsBase
    {
        public float intensityMultiplier = 0.25f;
    }
}
