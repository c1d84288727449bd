/*
 * Reveals objects on a specific camera layer once the monocle story event is complete, either at
 * scene start or when ShowLayer is called.
 */
using DiskCardGame;
using UnityEngine;

namespace GBC;

public class WizardMonocleEffect : Singleton<WizardMonocleEffect>
{
    [SerializeField]
    private Camera pixelCamera;

    private void Start()
    {
        if (StoryEventsData.EventCompleted(StoryEvent.GBCMonocleFound))
        {
            ShowLayer();
        }
    }

    public void ShowLayer()
    {
        // ORs the layer's bit into the culling mask, so other layers stay visible and repeated
        // calls change nothing further.
        pixelCamera.cullingMask |= 1 << LayerMask.NameToLayer("WizardEyeVisible");
    }
}
