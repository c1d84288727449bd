namespace DiskCardGame
{
    /// <summary>
    /// A special stat icon that opens the rule book at its page when inspected with the alternate
    /// cursor.
    /// </summary>
    public class StatIconInteractable : AlternateInputInteractable
    {
        public bool StatAssigned
        {
            get
            {
                return this.statIcon != SpecialStatIcon.None;
            }
        }

        public override CursorType CursorType
        {
            get
            {
                return CursorType.Inspect;
            }
        }

        /// <summary>
        /// SpecialStatIcon.None clears the icon.
        /// </summary>
        public void AssignStat(SpecialStatIcon statIcon, PlayableCard card)
        {
            this.statIcon = statIcon;
            this.card = card;
        }

        public override void AlternateSelectStart()
        {
            if (this.StatAssigned && Singleton<RuleBookController>.Instance != null)
            {
                Singleton<RuleBookController>.Instance.OpenToStatIconPage(this.statIcon.ToString(), this.card);
            }
        }

        private SpecialStatIcon statIcon;

        private PlayableCard card;
    }
}
