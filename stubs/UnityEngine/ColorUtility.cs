// Stand-in for UnityEngine.ColorUtility: writes a colour as an HTML hex string (RRGGBB or RRGGBBAA).
namespace UnityEngine
{
    public static class ColorUtility
    {
        public static string ToHtmlStringRGB(Color color)
        {
            return ToHex(color.r) + ToHex(color.g) + ToHex(color.b);
        }

        public static string ToHtmlStringRGBA(Color color)
        {
            return ToHtmlStringRGB(color) + ToHex(color.a);
        }

        private static string ToHex(float channel)
        {
            return Mathf.RoundToInt(Mathf.Clamp01(channel) * 255f).ToString("X2");
        }
    }
}
