using UnityEngine;

/// <summary>
/// Calls OnTimerReached every timerDuration seconds of game time while enabled.
/// </summary>
public abstract class TimedBehaviour : MonoBehaviour
{
    protected abstract void OnTimerReached();

    private void Update()
    {
        this.timer += Time.deltaTime;
        if (this.timer >= this.timerDuration)
        {
            this.timer = (this.timerDuration > 0f) ? (this.timer - this.timerDuration) : 0f;
            this.OnTimerReached();
        }
    }

    [SerializeField]
    private float timerDuration = 1f;

    private float timer;
}
