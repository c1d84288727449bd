/*
 * Survives scene loads, and returns to the demo start scene after 180 seconds without input, or
 * when Left Shift, Left Control and D are pressed together.
 */
using UnityEngine;

public class ResetDemoShortcut : MonoBehaviour
{
	// Constants
	private const float TIME_OUT_DURATION = 180f;

	private float idleTimer;

	// Methods
	private void Start()
	{
		Object.DontDestroyOnLoad(base.gameObject);
	}

	private void Update()
	{
		idleTimer += Time.deltaTime;
		// anyKey stays true while any key or mouse button is held, so holding one keeps the idle
		// count at zero.
		if (Input.anyKey)
		{
			idleTimer = 0f;
		}
		if (idleTimer > TIME_OUT_DURATION)
		{
			Reset();
		}
		if (Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.D))
		{
			Reset();
		}
	}

	private void Reset()
	{
		Object.Destroy(base.gameObject);
		SceneLoader.Load("Demo_Start");
	}
}
