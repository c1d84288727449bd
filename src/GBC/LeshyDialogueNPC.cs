/*
 * After dialogue, gives the player the camera once: if the nature temple save already has it the
 * sequence ends at once, otherwise it plays the camera animation and the second give-camera
 * dialogue, sets hasCamera and saves. Each late update it also hands over to the boss volume once
 * every listed battle NPC is defeated.
 */
using System.Collections;
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;

namespace GBC
{
    public class LeshyDialogueNPC : DialogueNPC
    {
		[Header("Leshy")]
		[SerializeField]
		private GameObject cameraAnim;

		[SerializeField]
		private CardBattleNPC bossVolume;

		[SerializeField]
		private List<CardBattleNPC> npcVolumes;

		private NatureTempleSaveData TempleData
		{
			get
			{
				return SaveData.Data.natureTemple;
			}
		}

		protected override IEnumerator PostDialogueSequence()
		{
			if (TempleData.hasCamera)
				yield break;

			yield return new WaitForSeconds(0.75f);

			cameraAnim.SetActive(true);
			yield return new WaitForSeconds(1.75f);

			yield return Singleton<DialogueHandler>.Instance.PlayDialogueEvent("LeshyGBCGiveCamera2", textboxStyle, speaker, null, screenPosition);
			
			MenuController.PlayMenuCrunchSound(true);
			cameraAnim.SetActive(false);
			TempleData.hasCamera = true;
			SaveManager.SaveToFile(true);
		}

		public override void ManagedLateUpdate()
		{
			// Exists is false on an empty list, so with no npcVolumes the swap happens on the
			// first late update.
			if (!npcVolumes.Exists(x => !x.Defeated))
			{
				bossVolume.gameObject.SetActive(true);
				gameObject.SetActive(false);
			}
		}
    }
}
