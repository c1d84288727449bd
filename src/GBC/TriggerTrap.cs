/*
 * Rabbit trap that shuts when the rabbit's collider enters its trigger. It then hides the rabbit,
 * freezes the trap body and enables the photo volume. The trapped state and trap position are
 * saved, so Start restores them without sound.
 */
using UnityEngine;

namespace GBC
{
	public class TriggerTrap : ManagedBehaviour
	{
		[SerializeField] private GameObject rabbit;
		[SerializeField] private Collider2D rabbitCollider;
		[SerializeField] private Animator anim;
		[SerializeField] private Rigidbody2D trapRigidbody;
		[SerializeField] private GameObject photoVolume;

		private void Start()
		{
			// A zero vector leaves the trap where the scene placed it.
			if (SaveData.Data.natureTemple.trapPosition != Vector2.zero)
			{
				trapRigidbody.transform.position = SaveData.Data.natureTemple.trapPosition;
			}
			if (SaveData.Data.natureTemple.trappedRabbit)
			{
				SetShut(true);
			}
		}

		private void OnTriggerEnter2D(Collider2D collision)
		{
			if (collision == rabbitCollider)
			{
				SetShut(false);
				SaveData.Data.natureTemple.trappedRabbit = true;
				SaveData.Data.natureTemple.trapPosition = trapRigidbody.transform.position;
				SaveManager.SaveToFile(true);
			}
		}

		private void SetShut(bool immediate)
		{
			// On load, normalized time 1 jumps straight to the shut frame; a live catch uses 0 and
			// plays the whole animation.
			anim.Play("shut", 0, immediate ? 1f : 0f);
			rabbit.gameObject.SetActive(false);
			trapRigidbody.isKinematic = true;
			// Making the body kinematic and zeroing its velocity stops the trap where it shut.
			trapRigidbody.velocity = Vector2.zero;
			photoVolume.SetActive(true);
			if (!immediate)
			{
				AudioController.Instance.PlaySound2D("toneless_sharp", MixerGroup.None, 0.5f, 0f, new AudioParams.Pitch(0.5f));
			}
		}
	}
}
