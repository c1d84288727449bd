/*
 * Runs the vessel robot used during the side-deck event. Enter plays its entrance and stores a
 * callback that OnPluggedInKeyframe later runs, and Exit plays its exit and hides the object after
 * two seconds. In between, InitializeInterface shows a carousel of abilities: the arrow buttons
 * cycle through it and the icon button confirms, passing the chosen ability to a stored callback.
 * ShowSpecificAbility shows one fixed ability with no arrows. Every display, inspect and select
 * step shares abilityChoices and currentAbilityIndex, so one of those two methods must set a list
 * before any button is used.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
	public class EmptyVesselBot : ManagedBehaviour
	{
		/// <summary>
		/// Wires each button to its handler and gives the three clickable buttons a pointing cursor
		/// on highlight; the inspect interactable responds to the alternate select input instead.
		/// </summary>
		private void Start()
		{
			// += adds to any handlers already attached instead of replacing them;
			// Start runs once, so each handler is added a single time.
			this.iconButton.CursorSelectEnded += delegate(MainInputInteractable i)
			{
				this.OnIconPressed();
			};
			this.leftArrowButton.CursorSelectEnded += delegate(MainInputInteractable i)
			{
				this.OnLeftArrowPressed();
			};
			this.rightArrowButton.CursorSelectEnded += delegate(MainInputInteractable i)
			{
				this.OnRightArrowPressed();
			};
			this.inspectIconInteractable.AlternateSelectStarted += delegate(AlternateInputInteractable i)
			{
				this.OnIconInspected();
			};
			this.iconButton.HighlightCursorType = CursorType.Point;
			this.leftArrowButton.HighlightCursorType = CursorType.Point;
			this.rightArrowButton.HighlightCursorType = CursorType.Point;
		}

		public void Enter(Action pluggedInCallback)
		{
			this.pluggedInCallback = pluggedInCallback;
			this.anim.gameObject.SetActive(true);
			// An Animator trigger stays set until a transition consumes it, so clearing "exit"
			// stops a trigger left by an earlier Exit from cutting the new entrance short; Play
			// then restarts "enter" on layer 0 from its beginning.
			this.anim.ResetTrigger("exit");
			this.anim.Play("enter", 0, 0f);
			// The interface stays hidden until InitializeInterface or ShowSpecificAbility turns it
			// on.
			this.interfaceParent.SetActive(false);
		}

		public void Exit()
		{
			this.anim.SetTrigger("exit");
			CustomCoroutine.WaitThenExecute(2f, delegate()
			{
				this.anim.gameObject.SetActive(false);
			}, false);
		}

		public void InitializeInterface(List<Ability> abilityChoices, Action<Ability> selectedAbilityCallback)
		{
			// Buttons stay disabled while the interface flickers in and are re-enabled only by the
			// flicker's completion callback, so no input reaches a half-shown interface.
			this.SetInterfaceInteractable(false);
			this.SetArrowsShown(true);
			CustomCoroutine.FlickerSequence(delegate()
			{
				this.interfaceParent.SetActive(true);
			}, delegate()
			{
				this.interfaceParent.SetActive(false);
			}, false, true, 0.1f, 2, delegate
			{
				this.SetInterfaceInteractable(true);
			});
			this.selectedAbilityCallback = selectedAbilityCallback;
			this.abilityChoices = abilityChoices;
			// Each new list starts at its first ability; DisplayCurrentAbility indexes the list
			// directly, so it must hold at least one entry.
			this.currentAbilityIndex = 0;
			this.DisplayCurrentAbility();
		}

		public void HideInterface()
		{
			this.SetInterfaceInteractable(false);
			CustomCoroutine.FlickerSequence(delegate()
			{
				this.interfaceParent.SetActive(true);
			}, delegate()
			{
				this.interfaceParent.SetActive(false);
			}, true, false, 0.1f, 2, null);
		}

		public void ShowSpecificAbility(Ability ability)
		{
			this.interfaceParent.SetActive(true);
			this.SetArrowsShown(false);
			// Replaces the choices with a one-item list, so index 0, the inspect handler and the
			// icon handler all refer to this ability.
			this.abilityChoices = new List<Ability>
			{
				ability
			};
			this.currentAbilityIndex = 0;
			this.DisplayCurrentAbility();
		}

		public void OnPluggedInKeyframe()
		{
			Action action = this.pluggedInCallback;
			if (action != null)
			{
				action();
			}
		}

		private void OnIconPressed()
		{
			AudioController.Instance.PlaySound2D("holomap_node_selected", MixerGroup.TableObjectsSFX, 1f, 0f, null, null, null, null, false);
			Action<Ability> action = this.selectedAbilityCallback;
			if (action != null)
			{
				// Passes the ability currently shown; the interface is then disabled so a second
				// press cannot report another choice.
				action(this.abilityChoices[this.currentAbilityIndex]);
			}
			this.SetInterfaceInteractable(false);
			CustomCoroutine.FlickerSequence(delegate()
			{
				this.SetArrowsShown(true);
			}, delegate()
			{
				this.SetArrowsShown(false);
			}, true, false, 0.1f, 2, null);
		}

		private void OnLeftArrowPressed()
		{
			AudioController.Instance.PlaySound2D("holomap_node_mouseover", MixerGroup.TableObjectsSFX, 1f, 0f, null, null, null, null, false);
			this.currentAbilityIndex--;
			// Wraps around: with three choices, pressing left at index 0 gives -1, which becomes
			// 2.
			if (this.currentAbilityIndex < 0)
			{
				this.currentAbilityIndex = this.abilityChoices.Count - 1;
			}
			this.DisplayCurrentAbility();
		}

		private void OnRightArrowPressed()
		{
			AudioController.Instance.PlaySound2D("holomap_node_mouseover", MixerGroup.TableObjectsSFX, 1f, 0f, null, null, null, null, false);
			this.currentAbilityIndex++;
			// Wraps the other way: with three choices, index 2 becomes 3, which is past the last
			// index 2, so it returns to 0.
			if (this.currentAbilityIndex > this.abilityChoices.Count - 1)
			{
				this.currentAbilityIndex = 0;
			}
			this.DisplayCurrentAbility();
		}

		private void SetArrowsShown(bool shown)
		{
			this.leftArrowButton.gameObject.SetActive(shown);
			this.rightArrowButton.gameObject.SetActive(shown);
		}

		private void OnIconInspected()
		{
			// The rule book page is looked up by the enum member's name.
			Singleton<RuleBookController>.Instance.OpenToAbilityPage(this.abilityChoices[this.currentAbilityIndex].ToString(), null, false);
		}

		private void DisplayCurrentAbility()
		{
			// Swaps the icon's mesh for the ability's 3D mesh, then flickers the renderer in quick
			// 0.05 s steps to mark the change.
			this.iconButton.GetComponent<MeshFilter>().mesh = AbilitiesUtil.GetInfo(this.abilityChoices[this.currentAbilityIndex]).mesh3D;
			CustomCoroutine.FlickerSequence(delegate()
			{
				this.iconButton.GetComponent<Renderer>().enabled = true;
			}, delegate()
			{
				this.iconButton.GetComponent<Renderer>().enabled = false;
			}, true, true, 0.05f, 2, null);
		}

		private void SetInterfaceInteractable(bool interfaceEnabled)
		{
			this.iconButton.SetEnabled(interfaceEnabled);
			this.inspectIconInteractable.SetEnabled(interfaceEnabled);
			this.leftArrowButton.SetEnabled(interfaceEnabled);
			this.rightArrowButton.SetEnabled(interfaceEnabled);
		}

		[SerializeField]
		private Animator anim;

		[SerializeField]
		private GameObject interfaceParent;

		[SerializeField]
		private HighlightedInteractable iconButton;

		[SerializeField]
		private GenericAltInputInteractable inspectIconInteractable;

		[SerializeField]
		private HighlightedInteractable leftArrowButton;

		[SerializeField]
		private HighlightedInteractable rightArrowButton;

		private Action pluggedInCallback;

		private Action<Ability> selectedAbilityCallback;

		private List<Ability> abilityChoices;

		/// <summary>
		/// Index into abilityChoices; the arrow handlers keep it between 0 and Count - 1.
		/// </summary>
		private int currentAbilityIndex;
	}
}
