// Stand-in for XNode.NodePort: an input or output port of a node, named after its field. A
// connection is kept on both ports as the other node and the other port's field name, so a graph
// loaded from data holds its connections.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace XNode
{
    [Serializable]
    public class NodePort
    {
        [SerializeField]
        private string fieldName;

        [SerializeField]
        private bool isInput;

        [SerializeField]
        private List<PortConnection> connections = new List<PortConnection>();

        // For loading a port from data.
        private NodePort()
        {
        }

        internal NodePort(string fieldName, bool isInput)
        {
            this.fieldName = fieldName;
            this.isInput = isInput;
        }

        public bool IsInput => isInput;

        public bool IsOutput => !isInput;

        /// <summary>
        /// The node that owns this port.
        /// </summary>
        public Node node { get; internal set; }

        internal string FieldName => fieldName;

        /// <summary>
        /// The ports this one is connected to; connections to a missing node or port are left out.
        /// </summary>
        public NodePort[] GetConnections()
        {
            List<NodePort> result = new List<NodePort>();
            if (connections != null)
            {
                foreach (PortConnection connection in connections)
                {
                    NodePort port = connection.node != null ? connection.node.GetPort(connection.fieldName) : null;
                    if (port != null)
                    {
                        result.Add(port);
                    }
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Connects this port and the other one (both keep the connection).
        /// </summary>
        public void Connect(NodePort port)
        {
            if (connections == null)
            {
                connections = new List<PortConnection>();
            }
            if (port.connections == null)
            {
                port.connections = new List<PortConnection>();
            }
            if (!connections.Exists(c => c.node == port.node && c.fieldName == port.fieldName))
            {
                connections.Add(new PortConnection(port.node, port.fieldName));
                port.connections.Add(new PortConnection(node, fieldName));
            }
        }

        [Serializable]
        private class PortConnection
        {
            public string fieldName;

            public Node node;

            // For loading a connection from data.
            private PortConnection()
            {
            }

            public PortConnection(Node node, string fieldName)
            {
                this.node = node;
                this.fieldName = fieldName;
            }
        }
    }
}
