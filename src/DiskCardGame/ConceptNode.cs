/*
 * Base node of the concept graph. A node is satisfied when every node feeding its input ports is
 * satisfied, so satisfaction is checked recursively back through all upstream nodes. Subclasses
 * add their own learned-state test on top of that.
 */
using System;
using XNode;

namespace DiskCardGame
{
	public class ConceptNode : Node
	{
		[Serializable]
		public class Empty
		{
		}

		[Input(Node.ShowBackingValue.Unconnected, Node.ConnectionType.Multiple, Node.TypeConstraint.None, false)]
		public Empty prerequisite;

		[Output(Node.ShowBackingValue.Never, Node.ConnectionType.Multiple, false)]
		public Empty dependant;

		public override object GetValue(NodePort port)
		{
			return this;
		}

		public bool PrerequisitesMet()
		{
			foreach (NodePort port in base.Ports)
			{
				if (port.IsInput)
				{
					NodePort[] connections = port.GetConnections();
					foreach (NodePort nodePort in connections)
					{
						// Assumes every node wired into an input port is a ConceptNode.
						if (nodePort.IsOutput && !((ConceptNode)nodePort.node).IsSatisfied())
						{
							return false;
						}
					}
				}
			}
			return true;
		}

		public virtual bool IsSatisfied()
		{
			return PrerequisitesMet();
		}
	}
}
