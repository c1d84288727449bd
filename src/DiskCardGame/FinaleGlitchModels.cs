/*
 * Triggers the glitch-out asset effect on the models under the assigned parent transform.
 */
using UnityEngine;

namespace DiskCardGame;

public class FinaleGlitchModels : ManagedBehaviour
{
	public void GlitchModels()
	{
		GlitchOutAssetEffect.GlitchModel(this.modelsParent, false, true);
	}

	[SerializeField]
	private Transform modelsParent;
}
