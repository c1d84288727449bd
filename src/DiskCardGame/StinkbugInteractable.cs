/*
 * Selecting the object runs the glitch-out effect on its own transform.
 */
namespace DiskCardGame;

public class StinkbugInteractable : MainInputInteractable
{
	protected override void OnCursorSelectStart()
	{
		GlitchOutAssetEffect.GlitchModel(base.transform);
	}
}
