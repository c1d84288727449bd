/*
 * A text volume whose collider follows its save-state boolean on every late update. It shows its
 * text only when that flag is set and player movement is enabled.
 */
using DiskCardGame;

namespace GBC
{
    public class WizardMarkingChest : DisplayTextVolume
    {
        [UnityEngine.SerializeField]
        private ObjectSaveState saveState;

        protected override void OnPlayerInput()
        {
            if (saveState.State.boolVal && Singleton<PlayerMovementController>.Instance.enabled)
            {
                base.OnPlayerInput();
            }
        }

        public override void ManagedLateUpdate()
        {
            GetComponent<UnityEngine.Collider2D>().enabled = saveState.State.boolVal;
        }
    }
}
