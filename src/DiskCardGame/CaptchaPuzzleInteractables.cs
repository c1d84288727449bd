/*
 * Holds the list of input interactables that a spawned puzzle is initialized with.
 */
using System.Collections.Generic;
using DiskCardGame;

namespace DiskCardGame
{
    public class CaptchaPuzzleInteractables : ManagedBehaviour
    {
        public List<GenericMainInputInteractable> interactables;
    }
}
