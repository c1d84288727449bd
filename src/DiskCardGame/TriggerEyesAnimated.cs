/*
 * Triggers the eyes animation on LeshyAnimationController whenever AnimateEyes is called.
 */
namespace DiskCardGame;

public class TriggerEyesAnimated : ManagedBehaviour
{
	public void AnimateEyes()
	{
		LeshyAnimationController.Instance.SetEyesAnimated(animated: true);
	}
}
