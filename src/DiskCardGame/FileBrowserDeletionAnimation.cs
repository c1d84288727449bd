/*
 * Plays a scripted file-browser sequence: the window climbs from the third folder to the first,
 * with a bounce and a sound at each step, then highlights the selected folder. It then drops back
 * down to show the deletion panel and highlights the yes button. The whole run takes about 6.4 s
 * and leaves the panel and highlights shown.
 */
using System.Collections;
using UnityEngine;

namespace DiskCardGame;

public class FileBrowserDeletionAnimation : ManagedBehaviour
{
	public IEnumerator AnimationSequence()
	{
		AudioController.Instance.PlaySound2D("archivist_file_window_close", MixerGroup.TableObjectsSFX, 0.5f, 0f, null, null, null, null, false);
		// Only one folder object is active at a time; each step hides the previous one before
		// showing the next.
		this.folder1.SetActive(false);
		this.folder2.SetActive(false);
		this.folder3.SetActive(true);
		yield return new WaitForSeconds(1.5f);
		AudioController.Instance.PlaySound2D("archivist_file_window_open_less", MixerGroup.TableObjectsSFX, 0.5f, 0f, null, null, null, null, false);
		// Restarts the clip from its first frame on layer 0, so repeated bounces replay fully.
		this.browserAnim.Play("bounce_up", 0, 0f);
		this.folder3.SetActive(false);
		this.folder2.SetActive(true);
		yield return new WaitForSeconds(1f);
		AudioController.Instance.PlaySound2D("archivist_file_window_open_less", MixerGroup.TableObjectsSFX, 0.5f, 0f, null, null, null, null, false);
		this.browserAnim.Play("bounce_up", 0, 0f);
		this.folder2.SetActive(false);
		this.folder1.SetActive(true);
		yield return new WaitForSeconds(1f);
		this.selectedFolderHighlight.SetActive(true);
		yield return new WaitForSeconds(0.2f);
		AudioController.Instance.PlaySound2D("archivist_file_window_close", MixerGroup.TableObjectsSFX, 0.5f, 0f, null, null, null, null, false);
		this.browserAnim.Play("bounce_down", 0, 0f);
		this.deletionPanel.SetActive(true);
		yield return new WaitForSeconds(2.5f);
		this.yesButtonHighlight.SetActive(true);
		yield return new WaitForSeconds(0.2f);
		AudioController.Instance.PlaySound2D("archivist_file_window_close", MixerGroup.TableObjectsSFX, 0.5f, 0f, null, null, null, null, false);
		yield break;
	}

	[SerializeField]
	private Animator browserAnim;

	[SerializeField]
	private GameObject folder1;

	[SerializeField]
	private GameObject folder2;

	[SerializeField]
	private GameObject folder3;

	[SerializeField]
	private GameObject selectedFolderHighlight;

	[SerializeField]
	private GameObject deletionPanel;

	[SerializeField]
	private GameObject yesButtonHighlight;
}
