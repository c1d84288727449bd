/*
 * Rulebook page for a consumable item, looked up by the name string passed first. It spawns the
 * item prefab as a model when a model parent is assigned, and otherwise shows the item's sprite.
 */
using TMPro;
using UnityEngine;

namespace DiskCardGame;

public class ItemPage : RuleBookPage
{
	[SerializeField]
	private SpriteRenderer iconRenderer;

	[SerializeField]
	private TextMeshPro nameTextMesh;

	[SerializeField]
	private TextMeshPro descriptionTextMesh;

	[SerializeField]
	private Transform itemModelParent;

	private GameObject itemModel;

	public override void FillPage(string headerText, params object[] otherArgs)
	{
		base.FillPage(headerText, otherArgs);
		ConsumableItemData consumableByName = ItemsUtil.GetConsumableByName(otherArgs[0] as string);
		if (itemModelParent != null)
		{
			// A page object can be filled again, so the previous model is destroyed first to keep
			// models from stacking under the parent.
			if (itemModel != null)
			{
				Object.Destroy(itemModel);
			}
			GameObject itemPrefab = ResourceBank.Get<GameObject>("Prefabs/Items/" + consumableByName.PrefabId);
			itemModel = Object.Instantiate(itemPrefab, itemModelParent);
			itemModel.GetComponentInChildren<Animator>().enabled = false;
			itemModel.transform.localPosition = Vector3.zero;
			Transform[] childTransforms = itemModel.GetComponentsInChildren<Transform>();
			foreach (Transform child in childTransforms)
			{
				// Every child of the spawned model is moved onto the parent's layer.
				child.gameObject.layer = itemModelParent.gameObject.layer;
			}
		}
		else
		{
			iconRenderer.sprite = consumableByName.rulebookSprite;
		}
		nameTextMesh.text = Localization.Translate(consumableByName.rulebookName);
		string parsedDescription = RuleBookPage.ParseCardDefinition(consumableByName.rulebookDescription);
		// The "To the user:" prefix is added only in sprite mode, when no model was spawned.
		string description = ((!(itemModel != null)) ? string.Format(Localization.Translate("To the user: {0}"), parsedDescription) : parsedDescription);
		descriptionTextMesh.text = Localization.Translate(description);
	}
}
