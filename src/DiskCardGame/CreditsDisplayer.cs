/*
 * Builds and plays a credits roll with its own background music. On Start every non-empty entry in
 * the credits data is instantiated from a prefab and stacked downward under this transform, while
 * full-screen entries with a title are hidden and queued. CreditsSequence shows the queued
 * full-screen entries one per music beat and then turns on scrolling, which ManagedUpdate applies
 * by moving the whole parent upward. When the last scrolling entry passes a height limit, or
 * Escape is pressed, FinishSequence raises FadeOutStarted, fades the music and then raises
 * CreditsCompleted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using GBC;

namespace DiskCardGame
{
	public class CreditsDisplayer : GBCMusicEvents
	{
		protected override string BGMId
		{
			get { return "gbc_battle_magnificus"; }
		}

		public System.Action FadeOutStarted;
		public System.Action CreditsCompleted;

		[SerializeField]
		private bool quitApplicationAfterCompleted;

		[SerializeField]
		private bool escapeKeyCompletesCredits = true;

		[SerializeField]
		private CreditsData creditsData;

		[SerializeField]
		private GameObject creditObj;

		[SerializeField]
		private GameObject creditObjFullscreen;

		[Header("Params")]
		[SerializeField]
		private float creditSpacing = 2.5f;

		[SerializeField]
		private float condensedCreditsXSpacing = 1.25f;

		// smaller value = spacing between end of previous set of credits and this set of credits is closer
		[SerializeField]
		private float scrollingCreditStartOffset = -1f;

		[SerializeField]
		private float speed = 1f;

		[SerializeField]
		private float fastSpeed = 6f;

		[SerializeField]
		private float endConditionYValue = 7f;

		[SerializeField]
		private float minAspectRatioForCondensedCredits;

		[SerializeField]
		private bool lowerCaseNames;

		[Header("Debug")]
		[SerializeField]
		private bool debugSkipFullscreen;

		private bool ending;
		private bool advanceFullscreenCredits;
		private bool scrolling;
		
		private List<GameObject> creditObjects = new List<GameObject>();
		private List<GameObject> fullScreenCredits = new List<GameObject>();

		protected override void Start()
		{
			base.Start();
			GenerateCredits();
			StartCoroutine(CreditsSequence());
		}

		private void GenerateCredits()
		{
			// Running downward offset; each credit is placed at scrollingCreditStartOffset minus
			// this value.
			float additionalSpacing = 0f;

			bool isCondensed = false;
			bool isOnRightSide = false;

			foreach (CreditEntry credit in creditsData.credits)
			{
				bool fullScreenCredit = credit.fullScreen && creditObjFullscreen != null;

				if (!credit.empty)
				{
					if (!fullScreenCredit)
					{
						// In condensed mode credits alternate sides, and spacing is added only on
						// the switch to the right side, so each pair shares a row; with
						// creditSpacing 2.5 a titled pair advances 3.125 and an untitled pair
						// 1.5625.
						if (isCondensed)
						{
							isOnRightSide = !isOnRightSide;
							if (isOnRightSide)
							{
								additionalSpacing += creditSpacing * (String.IsNullOrEmpty(credit.title) ? 0.625f : 1.25f);
							}
						}
						else
						{
							// Single-column step: with the default spacing, 2.5 for a titled
							// credit and 1.25 for one without a title.
							additionalSpacing += creditSpacing * (String.IsNullOrEmpty(credit.title) ? 0.5f : 1f);
						}

						// Condensed mode starts only when the screen is wider than
						// minAspectRatioForCondensedCredits. The starting credit takes the
						// right-side x, and the next credit flips to the other side on the same
						// row.
						if (credit.startCondensed &&
						    (float) Screen.width / (float) Screen.height > minAspectRatioForCondensedCredits)
						{
							isCondensed = true;
							isOnRightSide = true;
						}
						else if (credit.endCondensed)
						{
							isCondensed = false;
						}

						if (credit.isTitle)
						{
							additionalSpacing += creditSpacing;
						}
					}

					GameObject creditObjectToUse = fullScreenCredit ? creditObjFullscreen : creditObj;
					GameObject creditObjInst = Instantiate(creditObjectToUse);
					creditObjInst.SetActive(true);

					float xValue = 0f;
					if (isCondensed)
					{
						// With the default spacing, the right side gives x = -1.25 and the left
						// side gives +1.25.
						xValue = condensedCreditsXSpacing * (isOnRightSide ? -1f : 1f);
					}

					creditObjInst.transform.position =
						new Vector2(xValue, scrollingCreditStartOffset - additionalSpacing);

					string title = credit.title;
					string name = credit.name;
					string link = credit.link;

					title = Localization.Translate(credit.title);
					name = Localization.Translate(credit.name);
					link = Localization.Translate(credit.link);

					if (this.lowerCaseNames && !String.IsNullOrEmpty(name))
					{
						// Keeps only the first letter upper case, so STAFF becomes Staff.
						name = Localization.ToUpper(name.Substring(0, 1)) + name.Substring(1).ToLowerInvariant();
					}

					// The prefab must hold at least three Text components, including inactive
					// ones; they are filled in hierarchy order with title, name and link.
					Text[] allTexts = creditObjInst.GetComponentsInChildren<Text>(true);
					allTexts[0].text = title;
					allTexts[1].text = name;
					allTexts[2].text = link;

					creditObjInst.transform.SetParent(transform);

					if (fullScreenCredit)
					{
						// Only titled full-screen entries are queued. They are centred at the
						// origin and hidden until CreditsSequence shows them.
						if (!String.IsNullOrEmpty(credit.title))
						{
							creditObjInst.transform.position = Vector2.zero;
							creditObjInst.SetActive(false);
							fullScreenCredits.Add(creditObjInst);
						}
					}
					else
					{
						creditObjects.Add(creditObjInst);
					}
				}
			}
		}

		public override void ManagedUpdate()
		{
			if (scrolling)
			{
				float currentScrollSpeed = speed;
				// Holding any key scrolls at fastSpeed instead of speed.
				if (Input.anyKey)
					currentScrollSpeed = fastSpeed;

				transform.position += new Vector3(0f, currentScrollSpeed * Time.deltaTime, 0f);

				// Needs at least one scrolling credit. Clearing scrolling here stops this end
				// check from starting FinishSequence again.
				if (creditObjects[creditObjects.Count - 1].transform.position.y > endConditionYValue)
				{
					StartCoroutine(FinishSequence());
					scrolling = false;
				}

				// The ending flag set by FinishSequence stops further Escape presses from starting
				// more finish sequences.
				if (escapeKeyCompletesCredits && Input.GetKeyDown(KeyCode.Escape) && !ending)
				{
					StartCoroutine(FinishSequence());
				}
			}
		}

		public override void OnMusicEvent(string eventId)
		{
			if (eventId == "creditsbeat")
			{
				advanceFullscreenCredits = true;
			}
		}

		private IEnumerator CreditsSequence()
		{
			foreach (GameObject cred in fullScreenCredits)
			{
				cred.SetActive(true);
				// A beat that arrives during the 0.1 second gap stays flagged, so the next card is
				// dismissed right after it appears.
				yield return new WaitUntil(() => advanceFullscreenCredits);
				advanceFullscreenCredits = false;
				cred.SetActive(false);
				yield return new WaitForSeconds(0.1f);
			}

			scrolling = true;
		}

		private IEnumerator FinishSequence()
		{
			if (FadeOutStarted != null)
				FadeOutStarted();

			ending = true;

			AudioController.Instance.FadeOutLoop(1.0f);
			yield return new WaitForSeconds(1.5f);

			if (CreditsCompleted != null)
				CreditsCompleted();

			if (quitApplicationAfterCompleted)
			{
				// When quitting is enabled, beta builds load the Beta_End scene instead of
				// quitting.
				if (ScriptDefines.BETA_BUILD)
				{
					SceneLoader.Load("Beta_End");
				}
				else
				{
					Application.Quit();
				}
			}
		}
	}
}
