// Stand-in for XNode.NodeGraph: a graph asset holding its nodes.
using System.Collections.Generic;
using UnityEngine;

namespace XNode
{
    public abstract class NodeGraph : ScriptableObject
    {
        [SerializeField]
        public List<Node> nodes = new List<Node>();
    }
}
