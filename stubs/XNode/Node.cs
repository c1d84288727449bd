// Stand-in for XNode.Node: a node asset in a node graph. Each field marked [Input] or [Output]
// gets a port named after the field; ports connect to ports on other nodes. The nested attributes
// and enums are the add-on's port settings (held, not acted on).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace XNode
{
    public abstract class Node : ScriptableObject
    {
        public enum ShowBackingValue
        {
            Never,
            Unconnected
        }

        public enum ConnectionType
        {
            Multiple
        }

        public enum TypeConstraint
        {
            None
        }

        [SerializeField]
        private List<NodePort> ports = new List<NodePort>();

        [NonSerialized]
        private bool portsUpdated;

        /// <summary>
        /// The ports of every [Input] and [Output] field, with the connections they hold.
        /// </summary>
        public IEnumerable<NodePort> Ports
        {
            get
            {
                UpdatePorts();
                return ports;
            }
        }

        /// <summary>
        /// The port of the [Input] or [Output] field with this name, or null.
        /// </summary>
        public NodePort GetPort(string fieldName)
        {
            UpdatePorts();
            return ports.Find(port => port.FieldName == fieldName);
        }

        /// <summary>
        /// The value this node hands to a port connected to it.
        /// </summary>
        public virtual object GetValue(NodePort port)
        {
            return null;
        }

        // Once per node: adds a port for each [Input]/[Output] field that has none yet (ports loaded
        // with the node keep their connections) and ties every port to this node.
        private void UpdatePorts()
        {
            if (portsUpdated)
            {
                return;
            }
            portsUpdated = true;
            if (ports == null)
            {
                ports = new List<NodePort>();
            }
            for (Type type = GetType(); type != null && type != typeof(Node); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool isInput = field.IsDefined(typeof(InputAttribute), true);
                    if ((isInput || field.IsDefined(typeof(OutputAttribute), true)) && !ports.Exists(port => port.FieldName == field.Name))
                    {
                        ports.Add(new NodePort(field.Name, isInput));
                    }
                }
            }
            foreach (NodePort port in ports)
            {
                port.node = this;
            }
        }

        [AttributeUsage(AttributeTargets.Field)]
        public class InputAttribute : Attribute
        {
            public InputAttribute(ShowBackingValue backingValue = ShowBackingValue.Unconnected, ConnectionType connectionType = ConnectionType.Multiple, TypeConstraint typeConstraint = TypeConstraint.None, bool dynamicPortList = false)
            {
            }
        }

        [AttributeUsage(AttributeTargets.Field)]
        public class OutputAttribute : Attribute
        {
            public OutputAttribute(ShowBackingValue backingValue = ShowBackingValue.Never, ConnectionType connectionType = ConnectionType.Multiple, bool dynamicPortList = false)
            {
            }
        }

        [AttributeUsage(AttributeTargets.Class)]
        public class NodeTintAttribute : Attribute
        {
            public NodeTintAttribute(string hex)
            {
            }
        }
    }
}
