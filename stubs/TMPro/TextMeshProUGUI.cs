// Stand-in for TMPro.TextMeshProUGUI: the add-on's text on a UI canvas; here a TMP_Text holder.
namespace TMPro
{
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
