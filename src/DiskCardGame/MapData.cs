/*
 * Holds a generated map's layout values and its node list, where the first node is treated as the
 * root and the last as the end; both lookups give null when the list is empty.
 */
using System.Collections.Generic;

namespace DiskCardGame
{
    public class MapData
    {
        public int gridLength;

        public float mapLength;

        public int sceneryRandomSeed;

        public List<NodeData> nodeData = new List<NodeData>();

        public NodeData RootNode
        {
            get
            {
                if (nodeData.Count > 0)
                {
                    return nodeData[0];
                }
                return null;
            }
        }

        public NodeData EndNode
        {
            get
            {
                if (nodeData.Count > 0)
                {
                    return nodeData[nodeData.Count - 1];
                }
                return null;
            }
        }
    }
}
