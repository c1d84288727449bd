/*
 * Ends the life manager's cleanup by playing a crunch sound pitched by the scale balance and
 * shaking the pixel scales, with nothing to wait for.
 */
using System.Collections;
using DiskCardGame;

namespace GBC;

public class PixelLifeManager : LifeManager
{
	public override IEnumerator CleanUp()
	{
		// The pitch rises 0.05 per point of balance, so a balance of 2 gives 1.1 and a balance of
		// -2 gives 0.9.
		AudioController.Instance.PlaySound2D("crunch_short#1", MixerGroup.None, 0.35f, 0f, new AudioParams.Pitch(1f + Singleton<LifeManager>.Instance.Balance * 0.05f));
		(Scales as PixelScales).Shake();
		yield break;
	}
}
