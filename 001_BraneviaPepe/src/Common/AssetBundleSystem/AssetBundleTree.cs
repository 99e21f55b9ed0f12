/*
 * Builds a tree from slash-separated bundle names, with one node per path segment, so bundles can
 * be looked up by folder. AssetBundleTree.CreateFrom returns an unnamed root. Callers then pass a
 * relative path to GetLeaves or GetChildren. Both methods walk down from the node they are called
 * on. ToString draws the tree as indented text.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Branevia.Pepe.Common.AssetBundleSystem
{
    public class AssetBundleTreeNode
    {
        /// <summary>
        /// Used with RemoveEmptyEntries in GetSearchRoot, so leading, trailing or doubled slashes
        /// in a lookup path are skipped.
        /// </summary>
        private static readonly string[] _separators = new[] { "/" };

        public AssetBundleTreeNode(AssetBundleTreeNode parent, string localPath, string fullPath)
        {
            Parent = parent;
            // Child keys ignore case, so "UI" and "ui" find the same node.
            Children = new Dictionary<string, AssetBundleTreeNode>(System.StringComparer.OrdinalIgnoreCase);
            LocalPath = localPath;
            FullPath = fullPath;
        }
            
        public AssetBundleTreeNode Parent { get; private set; }

        public Dictionary<string, AssetBundleTreeNode> Children { get; private set; }
            
        public string LocalPath { get; private set; }
            
        public string FullPath { get; private set; }

        /// <summary>
        /// Leaves are appended to the caller's list, which is not cleared. Returns false and adds
        /// nothing when the path does not resolve.
        /// </summary>
        public bool GetLeaves(string path, List<AssetBundleTreeNode> leaves)
        {
            var node = GetSearchRoot(path);
            if (node == null)
            {
                return false;
            }
                    
            node.GetLeaves(leaves);
            return true;
        }

        /// <summary>
        /// Adds only the direct children of the resolved node, not deeper descendants.
        /// </summary>
        public bool GetChildren(string path, List<AssetBundleTreeNode> children)
        {
            var node = GetSearchRoot(path);
            if (node == null)
            {
                return false;
            }
                    
            children.AddRange(node.Children.Values);
            return true;
        }
            
        /// <summary>
        /// A null or empty path resolves to this node. "ui/textures" steps to the child "ui" and
        /// then to its child "textures". It gives null at the first segment with no matching child.
        /// </summary>
        private AssetBundleTreeNode GetSearchRoot(string path)
        {
            AssetBundleTreeNode root = this;
            if (!string.IsNullOrEmpty(path))
            {
                var splits = path.Split(_separators, System.StringSplitOptions.RemoveEmptyEntries);

                for (int i = 0; i < splits.Length; ++i)
                {
                    AssetBundleTreeNode node;
                    if (!root.Children.TryGetValue(splits[i], out node))
                    {
                        return null;
                    }

                    root = node;
                }
            }
                    
            return root;
        }
            
        /// <summary>
        /// A node with no children counts as a leaf. So if the search root is itself a leaf, it
        /// alone is added.
        /// </summary>
        private void GetLeaves(ICollection<AssetBundleTreeNode> leaves)
        {
            if (Children.Count <= 0)
            {
                leaves.Add(this);
                return;
            }

            var enumerator = Children.GetEnumerator();
            while (enumerator.MoveNext())
            {
                enumerator.Current.Value.GetLeaves(leaves);
            }
            enumerator.Dispose();
        }

        /// <summary>
        /// The last flag chooses the connector for this line and the indent its children inherit.
        /// Leaves print their FullPath and inner nodes their LocalPath.
        /// </summary>
        private void Print(StringBuilder builder, string indent, bool last)
        {
            builder.Append(indent);
            if (last)
            {
                builder.Append("\\--");
                indent += "   ";
            }
            else
            {
                builder.Append("|--");
                indent += "|  ";
            }

            builder.AppendLine(Children.Count <= 0 ? FullPath : LocalPath);

            int count = 0;
            foreach (var child in Children)
            {
                // The counter reaches Children.Count only on the final child, which then gets the
                // closing connector.
                child.Value.Print(builder, indent, ++count == Children.Count);
            }
        }
        
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            // The root has an empty LocalPath, so the first line is just the connector.
            Print(builder, string.Empty, true);
            return builder.ToString();
        }
    }
    
    public static class AssetBundleTree
    {
        public static AssetBundleTreeNode CreateFrom(IList<string> bundleNames)
        {
            var root = MakeTree(bundleNames);
            return root;
        }

        /// <summary>
        /// Names that share a prefix share nodes. "ui/a" and "ui/b" give one "ui" node with
        /// children "a" and "b". A repeated name adds nothing.
        /// </summary>
        private static AssetBundleTreeNode MakeTree(IList<string> bundleNames)
        {
            var root = new AssetBundleTreeNode(null, string.Empty, string.Empty);
            for (int i = 0; i < bundleNames.Count; ++i)
            {
                var crtNode = root;
                // Unlike lookups, this split keeps empty entries, so "a//b" creates a child with
                // an empty name under "a".
                var splits = bundleNames[i].Split('/');
                for (int j = 0; j < splits.Length; ++j)
                {
                    // Matching ignores case, so a later "UI/x" reuses a node first created as "ui"
                    // and keeps that spelling.
                    if (crtNode.Children.ContainsKey(splits[j]))
                    {
                        crtNode = crtNode.Children[splits[j]];
                        continue;
                    }

                    // The root's FullPath is empty, so top-level nodes hold just their segment and
                    // deeper ones join their parent's FullPath with '/'.
                    var fullPath = string.IsNullOrEmpty(crtNode.FullPath) ? splits[j] : crtNode.FullPath + '/' + splits[j];
                    var newNode = new AssetBundleTreeNode(crtNode, splits[j], fullPath);
                    crtNode.Children.Add(splits[j], newNode);
                    crtNode = newNode;
                }
            }

            return root;
        }
    }
}
