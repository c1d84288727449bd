// Stand-in for UnityEngine.Light: holds colour, intensity, range, cookie and shadow strength; lights nothing.
namespace UnityEngine
{
    public sealed class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;

        public float intensity { get; set; } = 1f;

        public float range { get; set; } = 10f;

        public Texture cookie { get; set; }

        public float shadowStrength { get; set; } = 1f;
    }
}
