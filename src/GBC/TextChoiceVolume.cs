/*
 * Shows a two-option prompt when the player interacts and freezes movement until the text box
 * returns. The choice callback writes 0 or 1 into textChoice, which selects choice1Event or
 * choice2Event; any other value, such as the starting -1, invokes neither.
 */
using DiskCardGame;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GBC
{
    public class TextChoiceVolume : PlayerCollisionVolume
    {
        [Header("Text Choice")]
        [TextArea]
        [SerializeField]
        private string prompt;

        [SerializeField]
        private string choice1;

        [SerializeField]
        private string choice2;

        [SerializeField]
        private TextBox.Style textboxStyle;

        [SerializeField]
        private EventTrigger.TriggerEvent choice1Event;

        [SerializeField]
        private EventTrigger.TriggerEvent choice2Event;

        /// <summary>
        /// Blocks a second prompt from starting while one is showing; it is cleared only after the
        /// chosen event has been invoked.
        /// </summary>
        private bool playingMessage;

        protected override void OnPlayerInput()
        {
            if (!playingMessage)
            {
                StartCoroutine(InteractionSequence());
            }
        }

        private IEnumerator InteractionSequence()
        {
            Singleton<PlayerMovementController>.Instance.SetEnabled(false);
            playingMessage = true;
            
            int textChoice = -1;
            // ShowUntilInput is awaited to completion, so the choice callback has already run, if
            // it runs at all, before textChoice is checked.
            yield return Singleton<TextBox>.Instance.ShowUntilInput(prompt, textboxStyle,
                                                                    null,
                                                                    TextBox.ScreenPosition.OppositeOfPlayer, 
                                                                    0f, true, false, 
                                                                    new TextBox.Prompt(choice1, choice2, c => textChoice = c));

            if (textChoice == 0)
                choice1Event?.Invoke(null);
            if (textChoice == 1)
                choice2Event?.Invoke(null);
            
            playingMessage = false;
            Singleton<PlayerMovementController>.Instance.SetEnabled(true);
        }
    }
}
