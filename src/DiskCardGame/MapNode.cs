/*
 * Acts as one selectable node on the map. On Awake it makes its links to neighbours two-way.
 * Selecting it hands it to MapNodeManager, which moves the player marker and then calls
 * OnArriveAtNode to start a card battle or a special sequence, depending on the node's NodeData.
 * SetActive switches the click collider, and the virtual hooks let subclasses add their own
 * visuals.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace DiskCardGame
{
    public class MapNode : MainInputInteractable
    {
        public List<MapNode> connectedNodes = new List<MapNode>();


        public int nodeId;
        public NodeData Data { get; set;}


        public override CursorType CursorType => CursorType.Point;


        /// <summary>
        /// Because each node adds itself to its neighbours' lists, a link only needs to be set on
        /// one of the two nodes.
        /// </summary>
        private void Awake()
        {
            ReciprocateConnections();
        }

    
        public virtual IEnumerator OnArriveAtNode()
        {
            yield return new WaitForSeconds(0.4f);

            // Node data of any other type causes no change of game state.
            if (Data is CardBattleNodeData)
            {
                Singleton<GameFlowManager>.Instance.TransitionToGameState(GameState.CardBattle, Data);
            }
            else if (Data is SpecialNodeData)
            {
                Singleton<GameFlowManager>.Instance.TransitionToGameState(GameState.SpecialCardSequence, Data);
            }
        }


        public void SetActive(bool active)
        {
            if (gameObject != null)
            {
                // Disabling the BoxCollider is what stops an inactive node from taking cursor
                // input.
                BoxCollider col = GetComponent<BoxCollider>();
                if (col != null)
                {
                    col.enabled = active;
                }

                OnSetActive(active);
            }
        }   

        /// <summary>
        /// The manager is told first, then the hover effect is cleared before the subclass hook
        /// runs.
        /// </summary>
        protected override void OnCursorSelectEnd()
        {
            MapNodeManager.Instance.OnNodeSelected(this);

            // hide the hover effect
            SetHoveringEffectsShown(false);

            OnSelected();
        }
        
        protected override void OnCursorEnter()
        {
            // The marker turns to face the node as soon as the cursor is over it, taking a quarter
            // of a second.
            PlayerMarker.Instance.TurnToFacePoint(transform.position, 0.25f);
            SetHoveringEffectsShown(true);
        }

        protected override void OnCursorExit()
        {
            SetHoveringEffectsShown(false);            
        }

        protected virtual void OnSetActive(bool active)
        {
        }

        protected virtual void OnSelected()
        {
        }

        protected virtual void SetHoveringEffectsShown(bool shown)
        {
        }

        private void ReciprocateConnections()
        {
            foreach (MapNode node in connectedNodes)
            {
                if (!node.connectedNodes.Contains(this))
                {
                    node.connectedNodes.Add(this);
                }
            }
        }
    }
}
