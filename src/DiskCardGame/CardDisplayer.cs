using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// Fills a card face from render info: name, stats, their colours and the portrait. Subclasses
    /// say how text is written and hidden on their kind of face.
    /// </summary>
    public abstract class CardDisplayer : ManagedBehaviour
    {
        /// <summary>
        /// The renderer of the card background, on the displayer's own object.
        /// </summary>
        protected Renderer BaseRenderer
        {
            get
            {
                return base.GetComponent<Renderer>();
            }
        }

        /// <summary>
        /// Render info without a base card leaves the face as it was.
        /// </summary>
        public virtual void DisplayInfo(CardRenderInfo renderInfo, PlayableCard playableCard)
        {
            if (renderInfo == null || renderInfo.baseInfo == null)
            {
                return;
            }
            this.info = renderInfo.baseInfo;
            this.SetName(string.IsNullOrEmpty(renderInfo.nameOverride) ? this.info.DisplayedNameEnglish : renderInfo.nameOverride);
            this.SetStatsText(renderInfo.attack, renderInfo.health, 0);
            this.SetNameTextColor(renderInfo.nameTextColor);
            this.SetAttackTextColor(renderInfo.attackTextColor);
            this.SetHealthTextColor(renderInfo.healthTextColor);
            this.SetAttackHidden(renderInfo.hiddenAttack);
            this.SetHealthHidden(renderInfo.hiddenHealth);
            this.SetPortrait((renderInfo.portraitOverride != null) ? renderInfo.portraitOverride : this.info.portraitTex);
            if (this.portraitRenderer != null)
            {
                this.portraitRenderer.flipX = renderInfo.flippedPortrait;
            }
        }

        public void SetPortrait(Sprite portrait)
        {
            if (this.portraitRenderer != null)
            {
                this.portraitRenderer.sprite = portrait;
            }
        }

        protected abstract void SetName(string name);

        protected abstract void SetStatsText(int attack, int health, int minShownHealth = 0);

        protected abstract void SetNameTextColor(Color color);

        protected abstract void SetAttackTextColor(Color color);

        protected abstract void SetHealthTextColor(Color color);

        protected abstract void SetAttackHidden(bool hidden);

        protected abstract void SetHealthHidden(bool hidden);

        [SerializeField]
        protected SpriteRenderer portraitRenderer;

        protected CardInfo info;
    }
}
