/*
 * Cabin area manager that exposes a few scene objects. It takes its hanging-light zone colors from
 * the current map region in the run state, so the base manager's light resets follow whichever
 * region is being played.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace DiskCardGame;

public class CabinManager : ExplorableAreaManager
{
	[Title("Cabin", null, TitleAlignments.Left, true, true)]
	[SerializeField]
	private Animator hangingLightFlame;

	[SerializeField]
	private GameObject puzzleWardrobe;

	[SerializeField]
	private GameObject candlesPuzzle;

	[SerializeField]
	private GameObject westWall;

	public Animator HangingLightFlame => hangingLightFlame;

	public GameObject PuzzleWardrobe => puzzleWardrobe;

	public GameObject CandlesPuzzle => candlesPuzzle;

	public override Color MapZoneMainLightColor => RunState.CurrentMapRegion.boardLightColor;

	public override Color MapZoneCardLightColor => RunState.CurrentMapRegion.cardsLightColor;

	public void SetWestWallHidden(bool hidden)
	{
		// Passing true deactivates the wall object, and false shows it again.
		westWall.SetActive(!hidden);
	}
}
