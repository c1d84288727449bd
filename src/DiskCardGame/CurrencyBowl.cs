using System.Collections;
using System.Collections.Generic;
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// The bowl of teeth that holds the run's currency, one weight per tooth. It is shown beside
    /// the deck review, tipped out onto the table at the trapper, and fills up when teeth are
    /// gained.
    /// </summary>
    public class CurrencyBowl : Singleton<CurrencyBowl>
    {
        /// <summary>
        /// The weights in play now, the newest last.
        /// </summary>
        public List<Rigidbody> ActiveWeights
        {
            get
            {
                this.weights.RemoveAll((Rigidbody x) => x == null);
                return this.weights;
            }
        }

        public void ShowInDeckReview()
        {
            this.FillToCurrency();
            this.MoveBowl(this.deckReviewPosition, false);
        }

        public void HideFromDeckReview()
        {
            this.MoveBowl(this.hiddenPosition, false);
        }

        /// <summary>
        /// The bowl comes onto the table and its teeth spill out in front of it.
        /// </summary>
        public IEnumerator SpillOnTable()
        {
            this.FillToCurrency();
            this.MoveBowl(this.tablePosition, false);
            yield return new WaitForSeconds(0.25f);
            for (int i = 0; i < this.ActiveWeights.Count; i++)
            {
                Rigidbody weight = this.ActiveWeights[i];
                weight.transform.SetParent(null, true);
                weight.isKinematic = false;
                Vector2 spread = Random.insideUnitCircle * 0.6f;
                Tween.Position(weight.transform, base.transform.position + this.spillOffset + new Vector3(spread.x, 0.2f, spread.y), 0.2f, 0.02f * (float)i, Tween.EaseOut);
            }
            yield return new WaitForSeconds(0.4f);
        }

        /// <summary>
        /// Hands over the newest amount weights, or all of them if there are fewer; the caller
        /// disposes of them.
        /// </summary>
        public List<Rigidbody> TakeWeights(int amount)
        {
            List<Rigidbody> active = this.ActiveWeights;
            int count = Mathf.Min(amount, active.Count);
            List<Rigidbody> taken = active.GetRange(active.Count - count, count);
            active.RemoveRange(active.Count - count, count);
            return taken;
        }

        /// <summary>
        /// The teeth on the table go back into the bowl, and the bowl leaves the table.
        /// </summary>
        public IEnumerator CleanUpFromTableAndExit()
        {
            foreach (Rigidbody weight in this.ActiveWeights)
            {
                weight.isKinematic = true;
                weight.transform.SetParent(base.transform, true);
                Tween.LocalPosition(weight.transform, this.GetWeightRestPosition(), 0.2f, 0f, Tween.EaseInOut);
            }
            yield return new WaitForSeconds(0.3f);
            this.MoveBowl(this.hiddenPosition, false);
            yield return new WaitForSeconds(0.3f);
        }

        /// <summary>
        /// Drops amount new teeth into the bowl one by one. With moveBowlAway the bowl leaves the
        /// table again afterwards.
        /// </summary>
        public IEnumerator ShowGain(int amount, bool immediate = false, bool moveBowlAway = false)
        {
            this.MoveBowl(this.tablePosition, immediate);
            if (!immediate)
            {
                yield return new WaitForSeconds(0.25f);
            }
            for (int i = 0; i < amount; i++)
            {
                this.AddWeight(!immediate);
                if (!immediate)
                {
                    yield return new WaitForSeconds(0.1f);
                }
            }
            if (moveBowlAway)
            {
                if (!immediate)
                {
                    yield return new WaitForSeconds(0.5f);
                }
                this.MoveBowl(this.hiddenPosition, immediate);
            }
        }

        /// <summary>
        /// Adds weights until there is one per tooth of the run's currency.
        /// </summary>
        private void FillToCurrency()
        {
            while (this.ActiveWeights.Count < RunState.Run.currency)
            {
                this.AddWeight(false);
            }
        }

        private void AddWeight(bool drop)
        {
            GameObject weightObject = WeightUtil.SpawnWeight(base.transform, base.transform.TransformPoint(this.GetWeightRestPosition() + (drop ? Vector3.up : Vector3.zero)), drop, this.WeightPrefab);
            Rigidbody weight = weightObject.GetComponent<Rigidbody>();
            if (weight != null)
            {
                weight.isKinematic = !drop;
                this.weights.Add(weight);
            }
        }

        private Vector3 GetWeightRestPosition()
        {
            Vector2 offset = Random.insideUnitCircle * 0.15f;
            return new Vector3(offset.x, 0.1f, offset.y);
        }

        private void MoveBowl(Vector3 localPosition, bool immediate)
        {
            Tween.Cancel(base.transform.GetInstanceID());
            if (immediate)
            {
                base.transform.localPosition = localPosition;
            }
            else
            {
                Tween.LocalPosition(base.transform, localPosition, 0.2f, 0f, Tween.EaseInOut);
            }
        }

        private GameObject WeightPrefab
        {
            get
            {
                if (this.weightPrefab == null)
                {
                    this.weightPrefab = ResourceBank.Get<GameObject>(WeightUtil.WEIGHTS_PATH + "Weight");
                }
                return this.weightPrefab;
            }
        }

        [SerializeField]
        private GameObject weightPrefab;

        [SerializeField]
        private Vector3 hiddenPosition = new Vector3(0f, 0f, -10f);

        [SerializeField]
        private Vector3 deckReviewPosition = new Vector3(-3f, 0f, 0f);

        [SerializeField]
        private Vector3 tablePosition = new Vector3(-2f, 0f, 1f);

        [SerializeField]
        private Vector3 spillOffset = new Vector3(1f, 0f, -0.5f);

        private List<Rigidbody> weights = new List<Rigidbody>();
    }
}
