// Stand-in for TMPro.TMP_InputField: a UI input box holding the text that the player (or the host)
// typed.
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        public string text { get; set; } = "";
    }
}
