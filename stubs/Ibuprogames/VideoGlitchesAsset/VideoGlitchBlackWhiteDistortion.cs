// Stand-in for Ibuprogames.VideoGlitchesAsset.VideoGlitchBlackWhiteDistortion: a black-and-white
// distortion camera effect; holds its strength.
namespace Ibuprogames.VideoGlitchesAsset
{
    public class VideoGlitchBlackWhiteDistortion : BaseVideoGlitch
    {
        public float Strength { get; set; } = 1f;
    }
}
