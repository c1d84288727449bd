// Stand-in for UnityEngine.UI.Image: holds the sprite it shows.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }
}
