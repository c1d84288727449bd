// Stand-in for TMPro.TextMeshPro: the add-on's text in the world (drawn by a mesh renderer in the
// engine); here a TMP_Text holder.
namespace TMPro
{
    public class TextMeshPro : TMP_Text
    {
    }
}
