/*
 * Drives the Photographer boss opponent. The start sequence spawns the drone and a rings effect
 * fixed to P03's head, and exposes the drone to the battle sequencer. Phase two clears the board
 * and queue, puts a Tree_Hologram opposite each occupied player slot, and loads the phase-two
 * blueprint. Scene effects recolour the table and face while shown, and send the drone away when
 * hidden.
 */
using System.Collections;
using UnityEngine;

namespace DiskCardGame;

public class PhotographerBossOpponent : Part3BossOpponent
{
	public PhotographerDrone Drone { get; private set; }

	protected override string PreIntroDialogueId => "PhotographerPreIntro";

	protected override string PostDefeatedDialogueId => "PhotographerPostDefeated";

	protected override IEnumerator StartBattleSequence()
	{
		yield return new WaitForSeconds(1f);
		yield return TextDisplayer.Instance.PlayDialogueEvent("PhotographerIntro");
		ViewManager.Instance.SwitchToView(View.Default, immediate: false, lockAfter: false);
		SpawnScenery("PhotographerDrone");
		// The drone component is captured before the rings effect is spawned.
		Drone = sceneryObject.GetComponent<PhotographerDrone>();
		SpawnScenery("PhotographerRingsEffect");
		sceneryObject.transform.parent = P03AnimationController.Instance.HeadParent;
		sceneryObject.transform.localPosition = Vector3.zero;
		// The rings sit at the head's origin, turned 90 degrees about Z.
		sceneryObject.transform.localEulerAngles = new Vector3(0f, 0f, 90f);
		yield return new WaitForSeconds(0.4f);
		Drone.MoveToBackgroundPosition();
		yield return new WaitForSeconds(0.4f);
	}

	protected override IEnumerator StartNewPhaseSequence()
	{
		ViewManager.Instance.SwitchToView(View.Default, immediate: false, lockAfter: false);
		yield return ClearBoard();
		yield return ClearQueue();
		yield return new WaitForSeconds(0.25f);
		yield return TextDisplayer.Instance.PlayDialogueEvent("PhotographerPhase2");
		yield return new WaitForSeconds(0.1f);
		// Loops over a copy of the player slots. Only occupied slots get a hologram in the
		// opposing slot, so an empty player board gets none.
		foreach (CardSlot playerSlot in BoardManager.Instance.PlayerSlotsCopy)
		{
			if (playerSlot.Card != null)
			{
				yield return BoardManager.Instance.CreateCardInSlot(CardLoader.GetCardByName("Tree_Hologram"), playerSlot.opposingSlot);
			}
		}
		yield return ReplaceBlueprint("PhotographerBossP2");
		yield return new WaitForSeconds(0.25f);
	}

	public override IEnumerator DefeatedPlayerSequence()
	{
		Object.Destroy(Drone.gameObject);
		yield return base.DefeatedPlayerSequence();
	}

	protected override void SetSceneEffectsShown(bool showEffects)
	{
		// Dust particles run only while the boss effects are hidden.
		TableVisualEffectsManager.Instance.SetDustParticlesActive(!showEffects);
		if (showEffects)
		{
			Color color = GameColors.Instance.darkSeafoam;
			// The same seafoam at half alpha fills one of the table colour slots.
			color.a = 0.5f;
			TableVisualEffectsManager.Instance.ChangeTableColors(GameColors.Instance.darkSeafoam, Color.black, GameColors.Instance.brightGold, color, GameColors.Instance.darkSeafoam, GameColors.Instance.glowSeafoam, GameColors.Instance.gray, GameColors.Instance.gray, GameColors.Instance.lightGray);
			FactoryManager.Instance.HandLight.color = GameColors.Instance.darkGold;
			P03AnimationController.Instance.SwitchToFace(P03AnimationController.Face.PhotographerBoss, true, true);
			P03AnimationController.Instance.SetBodyColor(Color.black);
		}
		else
		{
			TableVisualEffectsManager.Instance.ResetTableColors();
			FactoryManager.Instance.HandLight.color = GameColors.Instance.blue;
			P03AnimationController.Instance.SwitchToFace(P03AnimationController.Face.Default, true, true);
			P03AnimationController.Instance.ResetBodyColor();
			// FlyOff destroys the drone after its 0.2 s flight, so afterwards Drone no longer
			// refers to a live object.
			Drone.FlyOff();
		}
	}
}
