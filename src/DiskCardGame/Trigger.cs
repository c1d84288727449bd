namespace DiskCardGame
{
    /// <summary>
    /// Game events that GlobalTriggerHandler passes to TriggerReceiver. None is 0, so an
    /// unassigned trigger does nothing.
    /// </summary>
    public enum Trigger
    {
        None,
        Upkeep,
        Drawn,
        OtherCardDrawn,
        PlayFromHand,
        ResolveOnBoard,
        OtherCardResolve,
        OtherCardAssignedToSlot,
        Sacrifice,
        SlotTargetedForAttack,
        CardGettingAttacked,
        TakeDamage,
        DealDamage,
        DealDamageDirectly,
        OtherCardDealtDamage,
        OtherCardPreDeath,
        Die,
        PreDeathAnimation,
        OtherCardDie,
        AttackEnded,
        ActivatedAbility,
        TurnEnd
    }
}
