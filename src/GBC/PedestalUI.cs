/*
 * Slider puzzle bound to one pedestal: SetPedestal points every slider at that pedestal's save
 * entry, and the pedestal decides when it is solved.
 */
namespace GBC;

public class PedestalUI : SlidersUI
{
    private PedestalVolume currentPedestal;

    public void SetPedestal(PedestalVolume pedestal)
    {
        currentPedestal = pedestal;
        sliders.ForEach(delegate (SliderButtonsUI x)
        {
            x.CurrentSaveState = SaveData.Data.wizardTemple.pedestals[pedestal.Index];
        });
    }

    protected override bool IsSolved()
    {
        return currentPedestal.IsSolved();
    }
}
