/*
 * Tracks the map's node objects and decides which of them the player may pick.
 * FindAndSetActiveNodeInteractable places the marker on the run's current node and leaves only
 * that node's neighbours clickable and reachable by gamepad. Choosing a node starts
 * DoMoveToNewNode. That coroutine blocks input, walks the marker to the node and runs the node's
 * arrival. It stores the new current node id only after GameFlowManager finishes its transition.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
    public class MapNodeManager : Singleton<MapNodeManager>
    {
        public List<MapNode> nodes = new List<MapNode>();

        public int CurrentGridY
        {
            get
            {
                // During a move, currentNodeId still names the old node until the game state
                // transition ends, so the destination row held in transitioningGridY wins when it
                // is higher. For example, moving from row 3 to row 4 reports 4 straight away.
                return Mathf.Max(this.transitioningGridY, GetNodeWithId(RunState.Run.currentNodeId).Data.gridY);
            }
        }

        public MapNode ActiveNode { get; set; }
        public bool MovingNodes { get; set; }

        private int transitioningGridY;


        public void OnNodeSelected(MapNode node)
        {
            this.StartCoroutine(DoMoveToNewNode(node));
        }

        public void FindAndSetActiveNodeInteractable()
        {
            MapNode currentNode = GetNodeWithId(RunState.Run.currentNodeId);
            // Nothing happens if no node has the run's current id. The marker is turned toward a
            // point five units ahead so it faces forward at once.
            if (currentNode != null)
            {
                // move the map marker to the currently selected node
                PlayerMarker.Instance.SetPosition(currentNode.transform.position);
                // make sure it's facing the right direction
                PlayerMarker.Instance.TurnToFacePoint(PlayerMarker.Instance.transform.position + Vector3.forward * 5f, 0f);

                // set our current node to active to allow player input
                SetActiveNode(currentNode);
            }
        }
        
        public void SetAllNodesInteractable(bool nodesInteractable)
        {
            nodes.ForEach(delegate(MapNode x)
            {
                if (x != null)
                {
                    x.SetActive(nodesInteractable);
                }
            });
        }

        private MapNode GetNodeWithId(int id)
        {
            // Gives null when no node matches.
            return nodes.Find((MapNode x) => x.nodeId == id);
        }

        private IEnumerator DoMoveToNewNode(MapNode newNode)
        {
            // MovingNodes stays true from the start of the move until the arrival coroutine has
            // returned.
            MovingNodes = true;

            // All nodes are disabled first so that a second node cannot be chosen during the move.
            SetAllNodesInteractable(false);

            // remember the grid row we are moving to
            this.transitioningGridY = newNode.Data.gridY;
            ViewManager.Instance.Controller.LockState = ViewLockState.Locked;

            yield return PlayerMarker.Instance.MoveToPoint(newNode.transform.position, true);
            yield return newNode.OnArriveAtNode();

            ViewManager.Instance.Controller.LockState = ViewLockState.Unlocked;

            MovingNodes = false;
            
            // The current node id changes only once GameFlowManager reports no transition in
            // progress, which can be after this coroutine has returned.
            CustomCoroutine.WaitOnConditionThenExecute(
                () => !Singleton<GameFlowManager>.Instance.Transitioning,
                delegate ()
                {
                    RunState.Run.currentNodeId = newNode.nodeId;
                }
            );
        }
        
        private void SetActiveNode(MapNode newActiveNode)
        {
            // Every node is disabled before the neighbours of the new node are enabled, so only
            // those neighbours can be chosen.
            SetAllNodesInteractable(false);
            // this goes through all NEIGHBOR NODES of the node we're coming from
            foreach (MapNode node in newActiveNode.connectedNodes)
            {
                // toggle their interactability
                node.SetActive(true);
            }

            // Gamepad navigation gets a single row holding exactly the neighbour nodes.
            GamepadGridControl control = GetComponent<GamepadGridControl>();
            control.Rows.Clear();
            control.Rows.Add(new GamepadGridControl.Row(newActiveNode.connectedNodes.ToArray()));
            
            ActiveNode = newActiveNode;
        }
    }
}
