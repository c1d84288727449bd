/// <summary>
/// The four card families. Global, since some users see neither DiskCardGame nor GBC. Nature is 0,
/// so a card without a temple counts as Nature.
/// </summary>
public enum CardTemple
{
    Nature,
    Undead,
    Tech,
    Wizard
}
