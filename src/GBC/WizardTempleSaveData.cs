/*
 * Wizard temple save data holding slider state for three pedestals.
 */
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;

namespace GBC;

public class WizardTempleSaveData : TempleSaveData
{
    public List<SlidersSaveState> pedestals;

    protected override void InitializeTempleSpecific()
    {
        pedestals = new List<SlidersSaveState>();
        // Each pedestal gets its own array starting at 3, 1, 4, so changing one does not affect
        // the others.
        for (int i = 0; i < 3; i++)
        {
            SlidersSaveState slidersSaveState = new SlidersSaveState();
            slidersSaveState.sliderPositions = new int[3] { 3, 1, 4 };
            pedestals.Add(slidersSaveState);
        }
    }
}
