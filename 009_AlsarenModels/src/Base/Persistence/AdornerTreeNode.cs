/*
 * Models the three-level adorner hierarchy that the serializer reads and writes: one scan-image
 * root, visuals keyed by name below it, and visual areas keyed by name below each visual. Every
 * node keeps its live adorners alongside the property owners that describe them, and the
 * serializer's Add appends to both lists together.
 */
using System.Collections.Generic;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Base.Persistence {
    public class AdornerTreeNode {
        public string Name { get; private set; }

        public IList<IAdorner> Adorners { get; private set; }
        public IList<AdornerPropertyOwner> AdornerPropertyOwners { get; private set; }
        
        public AdornerTreeNode(string name) {
            this.AdornerPropertyOwners = new List<AdornerPropertyOwner>();
            this.Adorners = new List<IAdorner>();
            this.Name = name;
        }
    }
    
    public class VisualAreaAdornerTreeNode : AdornerTreeNode {
        public VisualAreaAdornerTreeNode(string name) : base(name) { }
    }
    public class VisualAdornerTreeNode : AdornerTreeNode {
        public Dictionary<string, VisualAreaAdornerTreeNode> VisualAreaAdornerTreeNodes { get; private set; }
        
        public VisualAdornerTreeNode(string name) : base(name) {
            this.VisualAreaAdornerTreeNodes = new Dictionary<string, VisualAreaAdornerTreeNode>();
        }

        public bool ContainsVisuaAreaAdornerlTreeNode(string visualAreaName) {
            return this.VisualAreaAdornerTreeNodes.ContainsKey(visualAreaName);
        }

        public void AddVisualAreaAdornerTreeNode(VisualAreaAdornerTreeNode visualAreaAdornerTreeNode) {
            // Keyed by the node's Name, so adding a second area with the same name throws; callers
            // check ContainsVisuaAreaAdornerlTreeNode first.
            this.VisualAreaAdornerTreeNodes.Add(visualAreaAdornerTreeNode.Name, visualAreaAdornerTreeNode);
        }
    }

    public class ScanImageAdornerTreeNode : AdornerTreeNode {
        public Dictionary<string, VisualAdornerTreeNode> VisualAdornerTreeNodes { get; private set; }

        public ScanImageAdornerTreeNode(string name) : base(name) {
            this.VisualAdornerTreeNodes = new Dictionary<string, VisualAdornerTreeNode>();
        }

        public bool ContainsVisuaAdornerlTreeNode(string visualName) {
            return this.VisualAdornerTreeNodes.ContainsKey(visualName);
        }

        public void AddVisualAdornerTreeNode(VisualAdornerTreeNode visualAdornerTreeNode) {
            // Same duplicate-name rule as for areas.
            this.VisualAdornerTreeNodes.Add(visualAdornerTreeNode.Name, visualAdornerTreeNode);
        }
    }
    public class AdornerTree {
        public ScanImageAdornerTreeNode ScanImageAdornerTreeNode { get; private set; }
        public AdornerTree() {
            // The root's name is fixed and matches the element name the serializer writes for the
            // root.
            this.ScanImageAdornerTreeNode = new ScanImageAdornerTreeNode("ScanImage");
        }
    }
}
