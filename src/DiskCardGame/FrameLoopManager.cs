namespace DiskCardGame
{
    /// <summary>
    /// Holds whether the managed frame loop runs. While iteration is disabled (the pause menu is
    /// open), ManagedBehaviour skips its managed updates unless UpdateWhenPaused is true.
    /// </summary>
    public class FrameLoopManager
    {
        public static FrameLoopManager Instance
        {
            get
            {
                return FrameLoopManager.instance;
            }
        }

        public bool IterationDisabled
        {
            get;
            private set;
        }

        public void SetIterationDisabled(bool disabled)
        {
            this.IterationDisabled = disabled;
        }

        private static readonly FrameLoopManager instance = new FrameLoopManager();
    }
}
