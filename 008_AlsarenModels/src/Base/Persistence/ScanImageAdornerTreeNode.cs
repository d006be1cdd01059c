/*
 * Tree node that keeps its child visual nodes in a dictionary keyed by each node's Name.
 */
using System.Collections.Generic;

namespace Alsaren.Models.Base.Persistence
{
	public class ScanImageAdornerTreeNode : AdornerTreeNode
	{
        public Dictionary<string, VisualAdornerTreeNode> VisualAdornerTreeNodes { get; private set; }

		/// <summary>
		/// Constructor
		/// </summary>
        public ScanImageAdornerTreeNode(string name) : base(name)
		{
            VisualAdornerTreeNodes = new Dictionary<string, VisualAdornerTreeNode>();
		}

        public bool ContainsVisuaAdornerlTreeNode(string visualName)
        {
            return VisualAdornerTreeNodes.ContainsKey(visualName);
        }

        public void AddVisualAdornerTreeNode(VisualAdornerTreeNode visualAdornerTreeNode)
        {
            // Dictionary.Add throws on a duplicate name, so callers check
            // ContainsVisuaAdornerlTreeNode first when a name may already be present.
            VisualAdornerTreeNodes.Add(visualAdornerTreeNode.Name, visualAdornerTreeNode);
        }

	}
}
