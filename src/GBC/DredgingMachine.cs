/*
 * Runs the dredger arm as a loop of two coroutines. Start begins with a Drop; each timer tick then
 * starts a Dredge while dredging is true and a Drop otherwise, flipping the flag each time. Dredge
 * swings the arm to a random x and submerges, while Drop swings it to dropX, releases and spawns a
 * rider through the spawner. SpawnSpecialBot makes one later Drop spawn specialBotPrefab instead.
 */
using System.Collections;
using DiskCardGame;
using Pixelplacement;
using UnityEngine;

namespace GBC
{
	public class DredgingMachine : TimedBehaviour
	{
		[Header("Dredging Machine")]
		[SerializeField] private Transform room;
		[SerializeField] private ConveyorBeltSpawner spawner;

		[SerializeField] private GameObject specialBotPrefab;
		[SerializeField] private Animator anim;
		[SerializeField] private Transform armParent;
		[SerializeField] private SpriteRenderer dredgerNPC;
		[SerializeField] private Sprite NPCspriteArmLeft;
		[SerializeField] private Sprite NPCspriteArmRight;
		[SerializeField] private float minDredgeX;
		[SerializeField] private float maxDredgeX;
		[SerializeField] private float dropX;

		/// <summary>
		/// True means the next tick starts a Dredge. It starts true because Start already runs the
		/// first Drop.
		/// </summary>
		private bool dredging = true;
		private bool specialBotQueued = false;

		private void Start()
		{
			StartCoroutine(Drop());
		}

		public void SpawnSpecialBot()
		{
			// The flag is set only once dredging reads true, which holds from the start of a Drop
			// until the next Dredge begins. A Drop that has not yet reached its spawn check picks
			// it up; otherwise the following Drop does.
			CustomCoroutine.WaitOnConditionThenExecute(() => dredging, () => { specialBotQueued = true; });
		}

		protected override void OnTimerReached()
		{
			if (dredging)
			{
				StartCoroutine(Dredge());
			}
			else
			{
				StartCoroutine(Drop());
			}
			dredging = !dredging;
		}

		private IEnumerator Dredge()
		{
			yield return new WaitForSeconds(0.1f);
			dredgerNPC.sprite = NPCspriteArmLeft;
			yield return new WaitForSeconds(0.1f);
			// The arm starts moving 0.2 s into the Dredge, and submerge plays at 0.5 s.
			float dredgeX = CustomRandom.RandomBetween(minDredgeX, maxDredgeX);
			Tween.LocalPosition(armParent, new Vector2(dredgeX, armParent.localPosition.y), 0.3f, 0f, Tween.EaseLinear, Tween.LoopType.None, null, null, true); 
			yield return new WaitForSeconds(0.3f);
			anim.Play("submerge", 0, 0f);
			if (SaveData.Data.GetTempleData(CardTemple.Tech).roomId == room.gameObject.name)
			{
				AudioController.Instance.PlaySound2D("chipDelay_2", MixerGroup.None, 0.25f, 0f, null, null);
				AudioController.Instance.PlaySound2D("toneless_plonk", MixerGroup.None, 0.25f, 0f, null, null);
			}
		}

		private IEnumerator Drop()
		{
			yield return new WaitForSeconds(0.4f);
			dredgerNPC.sprite = NPCspriteArmRight;
			yield return new WaitForSeconds(0.1f);
			Tween.LocalPosition(armParent, new Vector2(dropX, armParent.localPosition.y), 0.5f, 0f, Tween.EaseLinear, Tween.LoopType.None, null, null, true);
			// This wait is 0.2 s longer than the 0.5 s tween, so release plays 1.2 s after the
			// Drop begins.
			yield return new WaitForSeconds(0.7f);
			anim.Play("release", 0, 0f);
			if (SaveData.Data.GetTempleData(CardTemple.Tech).roomId == room.gameObject.name)
			{
				AudioController.Instance.PlaySound2D("toneless_deep", MixerGroup.None, 0.25f, 0f, null, null);
				AudioController.Instance.PlaySound2D("toneless_plonk", MixerGroup.None, 0.25f, 0f, null, null);
			}
			// The flag is cleared after use, so one SpawnSpecialBot call yields one special bot.
			if (specialBotQueued)
			{
				spawner.SpawnRider(specialBotPrefab);
				specialBotQueued = false;
			}
			else
			{
				spawner.SpawnRider();
			}
		}
	}
}
