/*
 * Slider puzzle for the safe; all its sliders use the nature temple safe state, and the safe
 * volume decides when it is solved.
 */
namespace GBC;

public class SafeUI : SlidersUI
{
    protected override void Start()
    {
        base.Start();
        sliders.ForEach(delegate (SliderButtonsUI x)
        {
            x.CurrentSaveState = SaveData.Data.natureTemple.safeState;
        });
    }

    protected override bool IsSolved()
    {
        return SafeVolume.IsSolved();
    }
}
