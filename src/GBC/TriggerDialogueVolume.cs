namespace GBC
{
    public class TriggerDialogueVolume : DisplayTextVolume
    {
        [UnityEngine.SerializeField]
        private bool disableAfter = true;

        private ObjectSaveState SaveState
        {
            get
            {
                return GetComponent<ObjectSaveState>();
            }
        }

        /// <summary>
        /// The save state is optional. Without one, only the collider toggle applies, and the
        /// volume triggers again on each load.
        /// </summary>
        private void Start()
        {
            if (SaveState != null && SaveState.State.boolVal)
            {
                SetDisabled();
            }
        }

        protected override void OnPlayerInput()
        {
            // don't allow text choices to be played on walk into
        }

        /// <summary>
        /// The saved flag is set even when disableAfter is false, so the volume still turns off on
        /// the next load if it has a save state.
        /// </summary>
        protected override void OnPlayerCollision()
        {
            // play the text box
            base.OnPlayerInput();

            // disable if it's a one time thing
            if (disableAfter)
            {
                SetDisabled();
            }

            // set save state if it's a one-time thing
            if (SaveState != null)
            {
                SaveState.State.boolVal = true;
            }
        }

        private void SetDisabled()
        {
            GetComponent<UnityEngine.Collider2D>().enabled = false;
        }
    }
}
