/*
 * Asset created from the Credits menu that stores the ordered list of credit entries.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

[CreateAssetMenu(fileName = "CreditsData", menuName = "Credits/CreditsData", order = 1)]
public class CreditsData : ScriptableObject
{
	public List<CreditEntry> credits = new List<CreditEntry>();
}
