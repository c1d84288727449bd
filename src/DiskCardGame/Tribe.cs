namespace DiskCardGame
{
    /// <summary>
    /// Card tribes. CardDisplayer3D checks values 0 to 6 for tribe icons, so None is 0 and the six
    /// tribes follow it.
    /// </summary>
    public enum Tribe
    {
        None,
        Squirrel,
        Bird,
        Canine,
        Hooved,
        Reptile,
        Insect
    }
}
