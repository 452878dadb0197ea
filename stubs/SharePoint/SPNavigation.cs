// Stand-in for SharePoint Server's navigation: a web's quick launch as an in-memory tree of nodes.
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.SharePoint.Navigation
{
    public partial class SPNavigation
    {
        public SPNavigationNodeCollection QuickLaunch { get; } = new SPNavigationNodeCollection();
    }

    public partial class SPNavigationNodeCollection : List<SPNavigationNode>
    {
        public SPNavigationNode AddAsFirst(SPNavigationNode node) { return Put(0, node); }

        public SPNavigationNode AddAsLast(SPNavigationNode node) { return Put(Count, node); }

        SPNavigationNode Put(int index, SPNavigationNode node)
        {
            Insert(index, node);
            node.parent = this;
            return node;
        }
    }

    public partial class SPNavigationNode
    {
        internal SPNavigationNodeCollection parent;

        public SPNavigationNode(string title, string url, bool isExternal)
        {
            Title = title;
            Url = url;
            IsExternal = isExternal;
        }

        public string Title { get; set; }
        public string Url { get; set; }
        public bool IsExternal { get; private set; }
        public Hashtable Properties { get; } = new Hashtable();
        public SPNavigationNodeCollection Children { get; } = new SPNavigationNodeCollection();

        /// <summary>Removes the node, with its children, from the collection it was added to.</summary>
        public void Delete()
        {
            if (parent != null)
                parent.Remove(this);
            parent = null;
        }

        /// <summary>The node's properties are kept as they are set; there is nothing more to save.</summary>
        public void Update() { }
    }
}
