/*
 * Base type for portraits that build themselves from a CardInfo; ApplyCardInfo does nothing here.
 */
using UnityEngine;

namespace DiskCardGame;

public class DynamicCardPortrait : ManagedBehaviour
{
	public virtual void ApplyCardInfo(CardInfo card)
	{
	}
}
