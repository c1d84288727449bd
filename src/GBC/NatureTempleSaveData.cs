/*
 * Save fields for the nature temple, added on top of the shared temple state.
 */
using DiskCardGame;
using UnityEngine;

namespace GBC;

public class NatureTempleSaveData : TempleSaveData
{
    public bool hasCamera;

    public bool hookedShark;

    public bool trappedRabbit;

    public Vector2 trapPosition;

    public bool trapperHeadTurned;

    public SlidersSaveState safeState;

    protected override void InitializeTempleSpecific()
    {
        // The safe starts with three slider positions, all 0, and index 0.
        safeState = new SlidersSaveState();
        safeState.sliderPositions = new int[3];
    }
}
