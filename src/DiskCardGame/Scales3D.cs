/*
 * Abstract 3D balance scale that tracks the inherited playerWeight and opponentWeight plus the
 * weight objects spawned on each side. AddDamage drops weights one by one onto a side's drop
 * marker, adds damage to that side and re-tilts through ShowBalance(player minus opponent).
 * ClearDamage resets everything, while SetNumWeightsImmediate rebuilds the piles and settles them
 * with manual physics steps. Subclasses provide the virtual hooks for balance display, impact
 * sound, extra renderer colors and spawn-effect cancelling, and can override how weights are
 * destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
    public abstract class Scales3D : Scales
    {
        public Vector3 PlayerSide
        {
            get
            {
                // Looks up the child named "DropMarker" on each access and returns its world
                // position.
                return this.playerSide.Find("DropMarker").position;
            }
        }

        public Vector3 OpponentSide
        {
            get
            {
                return this.opponentSide.Find("DropMarker").position;
            }
        }

        private void Awake()
        {
            this.defaultPosition = base.transform.position;
            this.defaultRotation = base.transform.eulerAngles;
            // Starts with reset colors and hidden until MoveOnBoard plays the enter clip.
            this.ResetColors();
            base.SetHidden(true);
        }

        public void SetColor(Color c)
        {
            // Only the third color argument carries c; the other two are passed as default Color.
            this.highlightedInteractable.SetColors(default(Color), default(Color), c);
            this.SetAdditionalRendererColors(c);
        }

        public void ResetColors()
        {
            this.highlightedInteractable.ResetColors();
            // Extra renderers follow the interactable's highlighted color, matching SetColor's
            // path.
            this.SetAdditionalRendererColors(this.highlightedInteractable.highlightedColor);
        }

        public void SetBalanceBasedOnWeights(bool immediate = false)
        {
            // For example, player 3 and opponent 5 call ShowBalance(-2, immediate).
            this.ShowBalance(this.playerWeight - this.opponentWeight, immediate);
        }

        public sealed override IEnumerator MoveOnBoard()
        {
            this.anim.Play("enter", 0, 0f);
            // Waits only 0.05 s after restarting the enter clip at time 0.
            yield return new WaitForSeconds(0.05f);
            yield break;
        }

        public sealed override IEnumerator MoveOffBoard()
        {
            this.anim.Play("exit", 0, 0f);
            // The 0.4 s wait lets the exit clip play before the scale is hidden.
            yield return new WaitForSeconds(0.4f);
            base.SetHidden(true);
            yield break;
        }

        public sealed override IEnumerator AddDamage(int damage, int numWeights, bool toPlayer, GameObject alternatePrefab)
        {
            // Disabled and shown highlighted for the whole drop, then set non-interactable and
            // re-enabled at the end.
            this.highlightedInteractable.SetEnabled(false);
            this.highlightedInteractable.ShowState(HighlightedInteractable.State.Highlighted, false, 0.1f);
            int i = 0;
            while (i < numWeights)
            {
                Vector3 dropPos = (!toPlayer) ? this.OpponentSide : this.PlayerSide;
                GameObject weight = WeightUtil.SpawnWeight(base.transform, dropPos, true, alternatePrefab);
                yield return WeightUtil.DropWeight(weight);
                // The pause after each drop is 0.2 s until the basic tutorial is completed, 0.1 s
                // after.
                yield return new WaitForSeconds((!StoryEventsData.EventCompleted(StoryEvent.BasicTutorialCompleted)) ? 0.2f : 0.1f);
                if (toPlayer)
                {
                    // Integer division per weight: damage 5 over 2 weights adds 2 each, 4 in
                    // total. With 0 weights the loop never runs, so no division happens.
                    this.playerWeight += damage / numWeights;
                    this.playerWeights.Add(weight);
                }
                else
                {
                    this.opponentWeight += damage / numWeights;
                    this.opponentWeights.Add(weight);
                }
                this.SetBalanceBasedOnWeights(false);
                // The impact sound plays 0.1 s later with the alternate prefab's name, or null for
                // the default weight.
                CustomCoroutine.WaitThenExecute(0.1f, delegate
                {
                    string weightId = null;
                    if (alternatePrefab != null)
                    {
                        weightId = alternatePrefab.name;
                    }
                    this.PlayWeightImpactSound(weightId);
                }, false);
                int droppedIndex = i;
                i = droppedIndex + 1;
            }
            this.highlightedInteractable.ShowState(HighlightedInteractable.State.NonInteractable, false, 0.2f);
            this.highlightedInteractable.SetEnabled(true);
            yield break;
        }

        public sealed override IEnumerator ClearDamage()
        {
            // Zeroes both totals, destroys all weight objects and re-tilts the balance, which is
            // now 0.
            this.opponentWeight = (this.playerWeight = 0);
            this.DestroyAllWeights();
            this.SetBalanceBasedOnWeights(false);
            yield break;
        }

        public override void SetNumWeightsImmediate(int playerWeight, int opponentWeight)
        {
            base.SetNumWeightsImmediate(playerWeight, opponentWeight);
            // After the base call, the balance is snapped at once and old objects are destroyed;
            // new ones spawn 0.01 s later in a delayed callback.
            this.SetBalanceBasedOnWeights(true);
            this.DestroyAllWeights();
            CustomCoroutine.WaitThenExecute(0.01f, delegate
            {
                for (int i = 0; i < playerWeight; i++)
                {
                    // Random horizontal direction scaled to 0.2, at a height of 0.3 to 0.5 above
                    // the side's parent, since Random.value lies in [0, 1].
                    Vector2 playerCirclePoint = Random.insideUnitCircle.normalized * 0.2f;
                    Vector3 playerSpawnOffset = new Vector3(playerCirclePoint.x, 0.3f + Random.value * 0.2f, playerCirclePoint.y);
                    // Spawned with false, unlike AddDamage's true, then handed to
                    // CancelOnSpawnWeightEffects.
                    GameObject newPlayerWeight = WeightUtil.SpawnWeight(base.transform, this.playerSide.parent.position + playerSpawnOffset, false, null);
                    this.playerWeights.Add(newPlayerWeight);
                    this.CancelOnSpawnWeightEffects(newPlayerWeight);
                }
                for (int j = 0; j < opponentWeight; j++)
                {
                    Vector2 opponentCirclePoint = Random.insideUnitCircle.normalized * 0.2f;
                    Vector3 opponentSpawnOffset = new Vector3(opponentCirclePoint.x, 0.3f + Random.value * 0.2f, opponentCirclePoint.y);
                    GameObject newOpponentWeight = WeightUtil.SpawnWeight(base.transform, this.opponentSide.parent.position + opponentSpawnOffset, false, null);
                    this.opponentWeights.Add(newOpponentWeight);
                    this.CancelOnSpawnWeightEffects(newOpponentWeight);
                }
                // Auto simulation is paused while 30 steps of Time.fixedDeltaTime run in one
                // frame, so the new piles settle before they are seen; it is re-enabled
                // afterwards.
                Physics.autoSimulation = false;
                for (int k = 0; k < 30; k++)
                {
                    Physics.Simulate(Time.fixedDeltaTime);
                }
                Physics.autoSimulation = true;
            }, false);
        }

        public virtual void ShowBalance(int weight, bool immediate)
        {
        }

        public virtual void PlayWeightImpactSound(string weightId = null)
        {
        }

        protected virtual void SetAdditionalRendererColors(Color c)
        {
        }

        protected virtual void CancelOnSpawnWeightEffects(GameObject weight)
        {
        }

        protected virtual void DestroyWeight(GameObject weight)
        {
            // Default disposal; subclasses can override to dispose differently.
            Object.Destroy(weight);
        }

        private void DestroyAllWeights()
        {
            // Each list is destroyed and then cleared, so later drops and rebuilds start from
            // empty lists.
            foreach (GameObject weight in this.playerWeights)
            {
                this.DestroyWeight(weight);
            }
            this.playerWeights.Clear();
            foreach (GameObject weight in this.opponentWeights)
            {
                this.DestroyWeight(weight);
            }
            this.opponentWeights.Clear();
        }

        private readonly Vector3 ROTATION_OFFSET = new Vector3(20f, 0f, 20f);

        private readonly Vector3 OFF_TABLE_OFFSET = new Vector3(-4f, 2f, 0f);

        [SerializeField]
        private Animator anim;

        [SerializeField]
        private Transform playerSide;

        [SerializeField]
        private Transform opponentSide;

        /// <summary>
        /// Protected so subclasses can reach it when showing the balance.
        /// </summary>
        [SerializeField]
        protected Transform rotator;

        [SerializeField]
        private HighlightedInteractable highlightedInteractable;

        private Vector3 defaultPosition;

        private Vector3 defaultRotation;

        /// <summary>
        /// Weight objects spawned on each side, kept until DestroyAllWeights disposes of them.
        /// </summary>
        private List<GameObject> playerWeights = new List<GameObject>();

        private List<GameObject> opponentWeights = new List<GameObject>();
    }
}
