/*
 * Base window for slider puzzles: every slider change asks IsSolved and, when it returns true,
 * locks the sliders and hides the window. The base IsSolved always returns false, so subclasses
 * supply the rule.
 */
using System.Collections;
using System.Collections.Generic;
using GBC;
using UnityEngine;

namespace GBC
{
    public class SlidersUI : GBCUIWindow
    {
        [SerializeField]
        private GameObject mainPanel;

        [SerializeField]
        protected List<SliderButtonsUI> sliders;

        /// <summary>
        /// Overrides of Start must call this to keep the slider subscriptions.
        /// </summary>
        protected virtual void Start() => sliders.ForEach(x => x.sliderChanged += OnSliderChanged);

        protected override void OnShow()
        {
            mainPanel.SetActive(true);
            sliders.ForEach(x => x.OnShown());
        }

        protected override void OnHideEnd()
        {
            mainPanel.SetActive(false);
        }

        private void OnSliderChanged()
        {
            if (IsSolved())
            {
                StartCoroutine(SolvedSequence());
            }
        }

        private IEnumerator SolvedSequence()
        {
            sliders.ForEach(x => { x.SetEnabled(false); x.SetInteractionEnabled(false); });
            yield return new WaitForSeconds(0.3f);
            yield return HideSequence();
        }

        protected virtual bool IsSolved() => false;
    }
}
