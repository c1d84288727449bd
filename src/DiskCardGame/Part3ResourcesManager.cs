/*
 * Shows the third act's energy and gems on the resource drone. Setup brings the drone onto the
 * board with all gems off. Cells are opened and lit by index as max energy and energy change.
 * CleanUp zeroes energy, clears gems and removes the drone. The show methods index cells from
 * PlayerEnergy and PlayerMaxEnergy as already updated.
 */
using System.Collections;

namespace DiskCardGame;

public class Part3ResourcesManager : ResourcesManager
{
	public override IEnumerator Setup()
	{
		Singleton<ResourceDrone>.Instance.SetOnBoard(onBoard: true);
		Singleton<ResourceDrone>.Instance.Gems.SetAllGemsOn(on: false, immediate: true);
		yield return new UnityEngine.WaitForSeconds(0.5f);
	}

	public override IEnumerator CleanUp()
	{
		// Energy and gems are cleared first. The drone leaves the board 0.2 s after its gems are
		// turned off and its cells closed.
		PlayerEnergy = (PlayerMaxEnergy = 0);
		gems.Clear();
		Singleton<ResourceDrone>.Instance.Gems.SetAllGemsOn(on: false, immediate: false);
		Singleton<ResourceDrone>.Instance.CloseAllCells();
		yield return new UnityEngine.WaitForSeconds(0.2f);
		Singleton<ResourceDrone>.Instance.SetOnBoard(onBoard: false);
	}

	protected override IEnumerator ShowAddMaxEnergy(int amount)
	{
		// Opens the cell for the newest max energy point: going from 2 to 3 opens cell 2. Only one
		// cell opens, whatever the amount.
		Singleton<ResourceDrone>.Instance.OpenCell(PlayerMaxEnergy - 1);
		yield return new UnityEngine.WaitForSeconds(0.4f);
	}

	protected override IEnumerator ShowAddEnergy(int amount)
	{
		// Lights the cells for the added points: after adding 2 to reach 5, cells 3 and 4 light.
		for (int i = PlayerEnergy - amount; i < PlayerEnergy; i++)
		{
			Singleton<ResourceDrone>.Instance.SetCellOn(i, on: true);
			yield return new UnityEngine.WaitForSeconds(0.05f);
		}
	}

	protected override IEnumerator ShowSpendEnergy(int amount)
	{
		// Turns cells off from the top down: after spending 3 to reach 2, cells 4, 3 and 2 go off.
		for (int cellIndex = PlayerEnergy + amount - 1; cellIndex >= PlayerEnergy; cellIndex--)
		{
			// Pitch is 0.9 plus 0.05 per unit of energy plus cell index; with energy 2, cell 4
			// plays at 1.2.
			AudioController.Instance.PlaySound3D("crushBlip3", MixerGroup.TableObjectsSFX, base.transform.position, 0.4f, 0f, new AudioParams.Pitch(0.9f + (float)(PlayerEnergy + cellIndex) * 0.05f));
			Singleton<ResourceDrone>.Instance.SetCellOn(cellIndex, on: false);
			yield return new UnityEngine.WaitForSeconds(0.05f);
		}
	}

	protected override IEnumerator ShowAddGem(GemType gem)
	{
		SetGemOnImmediate(gem, on: true);
		yield return new UnityEngine.WaitForSeconds(0.05f);
	}

	protected override IEnumerator ShowLoseGem(GemType gem)
	{
		SetGemOnImmediate(gem, on: false);
		yield return new UnityEngine.WaitForSeconds(0.05f);
	}

	protected override void SetGemOnImmediate(GemType gem, bool on)
	{
		Singleton<ResourceDrone>.Instance.Gems.SetGemOn(gem, on);
	}
}
