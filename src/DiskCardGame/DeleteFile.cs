/*
 * When this card dies in a fight against ArchivistBossOpponent, it runs that opponent's
 * DeleteFileSequence. Against any other opponent it doesn't respond.
 */
using System.Collections;

namespace DiskCardGame;

public class DeleteFile : AbilityBehaviour
{
	public override Ability Ability => Ability.DeleteFile;

	public override bool RespondsToDie(bool wasSacrifice, PlayableCard killer)
	{
		return Singleton<TurnManager>.Instance.Opponent is ArchivistBossOpponent;
	}

	public override IEnumerator OnDie(bool wasSacrifice, PlayableCard killer)
	{
		// The cast matches the type already checked in RespondsToDie.
		yield return (Singleton<TurnManager>.Instance.Opponent as ArchivistBossOpponent).DeleteFileSequence();
	}
}
