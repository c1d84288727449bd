/*
 * A battle sequencer whose only behaviour is to play the "Part3FirstBattle1" dialogue at the first
 * player upkeep; a flag stops it from playing again.
 */
using System.Collections;

namespace DiskCardGame;

public class Part3Battle1Sequencer : SpecialBattleSequencer
{
	private bool lanesDialoguePlayed;

	public override IEnumerator PlayerUpkeep()
	{
		if (!lanesDialoguePlayed)
		{
			yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("Part3FirstBattle1");
			lanesDialoguePlayed = true;
		}
	}
}
