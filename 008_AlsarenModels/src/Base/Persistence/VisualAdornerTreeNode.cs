/*
 * Tree node that keeps visual-area child nodes keyed by their Name; it forms the level below the
 * scan image node's visual children.
 */
using System.Collections.Generic;

namespace Alsaren.Models.Base.Persistence
{
	public class VisualAdornerTreeNode : AdornerTreeNode
	{
		public Dictionary<string, VisualAreaAdornerTreeNode> VisualAreaAdornerTreeNodes { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public VisualAdornerTreeNode(string name) : base(name)
        {
            VisualAreaAdornerTreeNodes = new Dictionary<string, VisualAreaAdornerTreeNode>();
        }

        public bool ContainsVisuaAreaAdornerlTreeNode(string visualAreaName)
        {
            return VisualAreaAdornerTreeNodes.ContainsKey(visualAreaName);
        }

        public void AddVisualAreaAdornerTreeNode(VisualAreaAdornerTreeNode visualAreaAdornerTreeNode)
        {
            // A second node with the same name makes Dictionary.Add throw, and a null name throws
            // as well.
            VisualAreaAdornerTreeNodes.Add(visualAreaAdornerTreeNode.Name, visualAreaAdornerTreeNode);
        }

	}
}
