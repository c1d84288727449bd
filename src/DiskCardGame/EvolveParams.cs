/*
 * Holds a card's evolution settings and builds the default evolved form: a clone with +1 attack,
 * +2 health, a new name and the Evolve ability removed.
 */
namespace DiskCardGame;

public class EvolveParams
{
	public int turnsToEvolve;

	public CardInfo evolution;

	public const int DEFAULT_TURNS = 1;

	private const int DEFAULT_ATTACK_BOOST = 1;

	private const int DEFAULT_HEALTH_BOOST = 2;

	public static CardInfo GetDefaultEvolution(CardInfo info)
	{
		CardInfo cardInfo = info.Clone() as CardInfo;
		// The (1, 2) arguments match DEFAULT_ATTACK_BOOST and DEFAULT_HEALTH_BOOST.
		CardModificationInfo cardModificationInfo = new CardModificationInfo(1, 2);
		if (!string.IsNullOrEmpty(info.defaultEvolutionName))
		{
			cardModificationInfo.nameReplacement = info.defaultEvolutionName;
		}
		else
		{
			// Without a defaultEvolutionName, the name fills the translated "Elder {0}" pattern
			// with the displayed name, so Wolf becomes "Elder Wolf".
			cardModificationInfo.nameReplacement = string.Format(Localization.Translate("Elder {0}"), cardInfo.DisplayedNameLocalized);
		}
		cardInfo.Mods.Add(cardModificationInfo);
		cardInfo.RemoveBaseAbility(Ability.Evolve);
		return cardInfo;
	}
}
