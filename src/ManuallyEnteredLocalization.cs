using TMPro;
using UnityEngine;

public class ManuallyEnteredLocalization : MonoBehaviour
{
	public Language language;

	public TextAsset text;

	private void Start()
	{
		TextMeshPro component = GetComponent<TextMeshPro>();
		// The asset replaces the text only for the one set language. Otherwise the scene text
		// stays.
		if (Localization.CurrentLanguage == language)
		{
			component.text = text.text;
			// Forces TextMeshPro to rebuild the mesh.
			component.SetAllDirty();
		}
	}
}
