/*
 * Drives the recycle machine model through animator states, sounds and three screens: icon, card
 * display and currency. DisplayCard flickers the card in, then makes the screen pressable.
 * Hovering swaps between the card and currency screens. A press, when confirmCallback is set,
 * flickers the currency screen off, shows the icon, disables the screen and invokes the callback.
 * DisplayIconScreen is the back-out path: it hides both value screens and disables the screen. The
 * screen starts disabled in Start, and within this class only DisplayCard's flicker completion
 * enables it.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;

namespace DiskCardGame;

public class RecycleMachine : ManagedBehaviour
{
	/// <summary>
	/// Invoked on a screen press; a press is ignored while it is null. The caller assigns it.
	/// </summary>
	public Action confirmCallback;

	[SerializeField]
	private Animator anim;

	[SerializeField]
	private AudioSource audioLoopSource;

	[SerializeField]
	private GenericMainInputInteractable screenInteractable;

	[SerializeField]
	private GameObject iconScreen;

	[SerializeField]
	private AutoRotate iconRotation;

	[SerializeField]
	private P03FaceCardDisplayer cardDisplayScreen;

	[SerializeField]
	private GameObject currencyScreen;

	[SerializeField]
	private TextMeshPro currencyText;

	[SerializeField]
	private Transform coinsSpawnMarker;

	private void Start()
	{
		screenInteractable.CursorEntered += delegate
		{
			OnScreenCursorEnter();
		};
		screenInteractable.CursorExited += delegate
		{
			OnScreenCursorExit();
		};
		screenInteractable.CursorSelectEnded += delegate
		{
			OnScreenPressed();
		};
		screenInteractable.SetEnabled(enabled: false);
	}

	/// <summary>
	/// Spawns one coin per count, each removed after 2 s. Each coin takes 0.6 s, so 10 coins take
	/// about 6 s. The pitch rises 0.01 per coin: coin 0 plays at 0.95, coin 5 at 1.0.
	/// </summary>
	public IEnumerator ShowCoins(int numCoins)
	{
		for (int i = 0; i < numCoins; i++)
		{
			GameObject coinAnim = UnityEngine.Object.Instantiate(ResourceBank.Get<GameObject>("Prefabs/CardBattle/GainHoloCoinAnim"));
			coinAnim.transform.position = coinsSpawnMarker.position;
			coinAnim.transform.eulerAngles = new Vector3(0f, -70f, 0f);
			coinAnim.transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
			UnityEngine.Object.Destroy(coinAnim, 2f);
			yield return new WaitForSeconds(0.5f);
			// Plays at the coin's position 0.5 s after it spawns, before its 2 s destroy. The
			// spatial blend is 0.25.
			AudioController.Instance.PlaySound3D("holomap_node_pickup_alt", MixerGroup.TableObjectsSFX, coinAnim.transform.position, 1f, 0f, new AudioParams.Pitch(0.95f + (float)i * 0.01f)).spatialBlend = 0.25f;
			yield return new WaitForSeconds(0.1f);
		}
	}

	/// <summary>
	/// currencyValue is formatted into format; "{0} SP" with 3 gives "3 SP". The text is set while
	/// the currency screen is hidden and appears on hover.
	/// </summary>
	public void DisplayCard(CardInfo card, int currencyValue, string format)
	{
		cardDisplayScreen.DisplayCard(card, null, blink: true);
		iconScreen.SetActive(value: false);
		// The screen becomes pressable only in the flicker's completion callback, not while the
		// card is still flickering in.
		CustomCoroutine.FlickerSequence(delegate
		{
			cardDisplayScreen.gameObject.SetActive(value: true);
		}, delegate
		{
			cardDisplayScreen.gameObject.SetActive(value: false);
		}, startOn: true, endOn: true, 0.05f, 4, delegate
		{
			screenInteractable.SetEnabled(enabled: true);
		});
		// The formatted value becomes visible only when OnScreenCursorEnter shows the currency
		// screen.
		currencyText.text = string.Format(format, currencyValue);
	}

	public void DisplayIconScreen()
	{
		// Disables the screen so a press after backing out cannot confirm.
		AudioController.Instance.PlaySound3D("holomap_power_off", MixerGroup.TableObjectsSFX, base.transform.position);
		currencyScreen.gameObject.SetActive(value: false);
		cardDisplayScreen.gameObject.SetActive(value: false);
		screenInteractable.SetEnabled(enabled: false);
		CustomCoroutine.FlickerSequence(delegate
		{
			iconScreen.SetActive(value: true);
		}, delegate
		{
			iconScreen.SetActive(value: false);
		});
	}

	public void InsertDisk()
	{
		// Inserting starts the audio loop; EjectDisk and Recycle stop it.
		anim.Play("insert", 0, 0f);
		AudioController.Instance.PlaySound3D("modmachine_disk_insert", MixerGroup.TableObjectsSFX, base.transform.position);
		audioLoopSource.enabled = true;
	}

	public void EjectDisk()
	{
		anim.Play("eject", 0, 0f);
		AudioController.Instance.PlaySound3D("modmachine_disk_eject", MixerGroup.TableObjectsSFX, base.transform.position);
		audioLoopSource.enabled = false;
	}

	public void Recycle()
	{
		AudioController.Instance.PlaySound3D("recycle_machine_activate", MixerGroup.TableObjectsSFX, base.transform.position);
		anim.Play("recycle", 0, 0f);
		audioLoopSource.enabled = false;
	}

	public void OpenHatch()
	{
		anim.Play("openhatch", 0, 0f);
	}

	public void CloseHatch()
	{
		anim.Play("closehatch", 0, 0f);
	}

	public void Plugin()
	{
		anim.Play("plugin", 0, 0f);
	}

	public void Unplug()
	{
		anim.Play("unplug", 0, 0f);
	}

	public void Enter()
	{
		anim.Play("enter", 0, 0f);
		AudioController.Instance.PlaySound3D("metal_object_hit#2", MixerGroup.TableObjectsSFX, base.transform.position);
	}

	public void Exit()
	{
		anim.Play("exit", 0, 0f);
		AudioController.Instance.PlaySound3D("metal_object_short#1", MixerGroup.TableObjectsSFX, base.transform.position);
	}

	/// <summary>
	/// Recycle sequences use 10 while idle, 1000 while recycling and 0 afterwards.
	/// </summary>
	public void SetIconRotateSpeed(float speed)
	{
		iconRotation.rotateSpeed = speed;
	}

	private void OnScreenCursorEnter()
	{
		// Hovering swaps the card view for its value; OnScreenCursorExit swaps it back.
		cardDisplayScreen.gameObject.SetActive(value: false);
		currencyScreen.SetActive(value: true);
		AudioController.Instance.PlaySound3D("holomap_node_mouseover", MixerGroup.TableObjectsSFX, base.transform.position);
	}

	private void OnScreenCursorExit()
	{
		cardDisplayScreen.gameObject.SetActive(value: true);
		currencyScreen.SetActive(value: false);
		AudioController.Instance.PlaySound3D("holomap_node_mouseover", MixerGroup.TableObjectsSFX, base.transform.position);
	}

	private void OnScreenPressed()
	{
		if (confirmCallback != null)
		{
			CustomCoroutine.FlickerSequence(delegate
			{
				currencyScreen.SetActive(value: true);
			}, delegate
			{
				currencyScreen.SetActive(value: false);
			}, startOn: true, endOn: false, 0.05f, 4, delegate
			{
				iconScreen.SetActive(value: true);
			});
			// The screen is disabled before the callback runs, so a second press cannot fire it
			// again.
			screenInteractable.SetEnabled(enabled: false);
			confirmCallback();
			AudioController.Instance.PlaySound3D("holomap_change_areas", MixerGroup.TableObjectsSFX, base.transform.position);
		}
	}
}
