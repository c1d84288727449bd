/*
 * Holds the factory scene's references and exposes them through a static Instance. Instance casts
 * the shared area-manager singleton, so it is null if that singleton is a different manager type.
 * Map light colours come from the current area in Part3 save data, and overhead lights are tinted
 * by world id.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame;

public class FactoryManager : ExplorableAreaManager
{
	[SerializeField]
	private ScannerChamber scanner;

	[SerializeField]
	private FactoryScrybes scrybes;

	[SerializeField]
	private GameObject underwaterScene;

	[Header("Overhead Light Color")]
	[SerializeField]
	private List<Light> overheadLights;

	[SerializeField]
	private Color defaultOverheadColor;

	[SerializeField]
	private Color natureOverheadColor;

	[SerializeField]
	private Color undeadOverheadColor;

	[SerializeField]
	private Color wizardOverheadColor;

	public static FactoryManager Instance => Singleton<ExplorableAreaManager>.Instance as FactoryManager;

	public override Color MapZoneMainLightColor => Part3SaveData.GetCurrentArea().MainColor;

	public override Color MapZoneCardLightColor => Part3SaveData.GetCurrentArea().LightColor;

	public ScannerChamber Scanner => scanner;

	public FactoryScrybes Scrybes => scrybes;

	public GameObject UnderwaterScene => underwaterScene;

	public void UpdateOverheadLightColors()
	{
		Color colorToUse = defaultOverheadColor;
		// The id is lowercased first, so matching ignores case. The checks run nature, then
		// undead, then wizard, and the first substring found wins; any other id keeps the default
		// colour.
		string currentWorldId = Part3SaveData.Data.playerPos.worldId.ToLower();
		if (currentWorldId.Contains("nature"))
		{
			colorToUse = natureOverheadColor;
		}
		else if (currentWorldId.Contains("undead"))
		{
			colorToUse = undeadOverheadColor;
		}
		else if (currentWorldId.Contains("wizard"))
		{
			colorToUse = wizardOverheadColor;
		}
		overheadLights.ForEach(delegate(Light x)
		{
			x.color = colorToUse;
		});
	}
}
