/*
 * Inspector-set debug values for the GBC mode: currency and cards to add to the inventory, a
 * temple start position and room, a wizard monocle flag, a deck override and a list of object save
 * states.
 */
using System.Collections.Generic;
using DiskCardGame;
using Sirenix.OdinInspector;
using UnityEngine;

namespace GBC
{
	public class DebugGBC : SerializedMonoBehaviour
	{
		[Header("Inventory")]
		[SerializeField]
		private int addCurrency;

		[SerializeField]
		private List<CardInfo> addToCollection = new List<CardInfo>();

		[Header("Temple")]
		[SerializeField]
		private Transform playerPositionOverride;

		[SerializeField]
		private Transform startInRoom;

		[SerializeField]
		private bool wizardMonocleFound;

		[SerializeField]
		private List<CardInfo> overrideDeck = new List<CardInfo>();

		[SerializeField]
		private List<SaveData.ObjectStateData> saveStates = new List<SaveData.ObjectStateData>();
	}
}
