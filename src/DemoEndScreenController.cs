/*
 * Counts elapsed time from the first Update, shows the title animation once three seconds have
 * passed, and loads the demo start scene after the configured timeout.
 */
using UnityEngine;

public class DemoEndScreenController : MonoBehaviour
{
	// Serialized Fields
	[SerializeField]
	private float timeOutDuration;

	[SerializeField]
	private GameObject titleAnim;

	private float timer;

	// Methods
	private void Update()
	{
		timer += Time.deltaTime;
		if (timer > 3f)
		{
			titleAnim.gameObject.SetActive(true);
		}
		if (timer > timeOutDuration)
		{
			SceneLoader.Load("Demo_Start");
		}
	}
}
