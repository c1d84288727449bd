/*
 * Holds one dialogue character's identity and voice settings and plays its intro and voice-blip
 * sounds through AudioController. Params snapshots the identity and sound settings so ApplyParams
 * can copy them onto another speaker.
 */
using UnityEngine;

namespace GBC
{
	public class DialogueSpeaker : ManagedBehaviour
	{
		public DialogueSpeaker.Character Id {
			get {
				return this.characterId;
			}
		}

		public DialogueSpeaker.Params GetParams()
		{
			// Volumes are not part of Params, so ApplyParams leaves the target's own volumes in
			// place.
			return new DialogueSpeaker.Params
			{
				characterId = this.characterId,
				introSoundId = this.introSoundId,
				voiceSoundId = this.voiceSoundId,
				voicePitchShift = this.voicePitchShift
			};
		}

		public void ApplyParams(DialogueSpeaker.Params paramsObject)
		{
			this.characterId = paramsObject.characterId;
			this.introSoundId = paramsObject.introSoundId;
			this.voiceSoundId = paramsObject.voiceSoundId;
			this.voicePitchShift = paramsObject.voicePitchShift;
		}

		public void PlayIntroSound()
		{
			AudioController.Instance.PlaySound2D(this.introSoundId, MixerGroup.None, this.introSoundVolume, 0f, null, null, null, null, false);
		}

		public void PlayVoiceSound(float dialoguePitchShift)
		{
			AudioParams.Pitch pitch = new AudioParams.Pitch(AudioParams.Pitch.Variation.VerySmall);
			// Both shifts add to the slightly randomized base pitch: a speaker shift of 0.2 and a
			// dialogue shift of -0.1 raise it by 0.1.
			pitch.pitch += this.voicePitchShift + dialoguePitchShift;
			AudioController.Instance.PlaySound2D(this.voiceSoundId, MixerGroup.GBCSFX, this.voiceVolume, 0f, pitch, new AudioParams.Repetition(0.1f, ""), null, null, false);
		}

		[SerializeField]
		private DialogueSpeaker.Character characterId;

		[Header("Sound")]
		[SerializeField]
		private string introSoundId;

		[SerializeField]
		private float introSoundVolume = 1f;

		[SerializeField]
		private float voicePitchShift;

		[SerializeField]
		private string voiceSoundId = "plainBlip1";

		[SerializeField]
		private float voiceVolume = 1f;

		public class Params
		{
			public DialogueSpeaker.Character characterId;

			public string introSoundId;

			public string voiceSoundId;

			public float voicePitchShift;
		}

		/// <summary>
		/// Unity serializes enum fields by underlying value, so inserting or reordering members
		/// here changes which character existing serialized fields refer to.
		/// </summary>
		public enum Character
		{
			Grimora,
			Leshy,
			P03,
			Wizzaro,
			GhoulBriar,
			Trader,
			GreenWizard,
			OrangeWizard,
			BlueWizard,
			Magnificus,
			GhoulSawyer,
			GhoulRoyal,
			Prospector,
			Angler,
			Trapper,
			Stoat,
			Inspector,
			Smelter,
			Dredger,
			Mechanic,
			Woodcarver,
			BonelordDark,
			Mycologists
		}
	}
}
