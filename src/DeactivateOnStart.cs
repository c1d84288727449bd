/*
 * An empty ManagedBehaviour subclass that declares no members of its own.
 */
using UnityEngine;

public class DeactivateOnStart : ManagedBehaviour
{
}
