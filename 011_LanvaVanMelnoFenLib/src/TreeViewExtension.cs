using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary>
    /// General <see cref="TreeView"/> Extension methods.
    /// </summary>
    public static class TreeViewExtension
    {
        #region Methods

        /// <summary>
        /// Get the start node for a search over the <see cref="TreeView"/>
        /// </summary>
        /// <param name="treeView"></param>
        /// <returns></returns>
        public static TreeNode GetStartNodeToSearch(this TreeView treeView)
        {
            // Starts from the selected node, or the first root when nothing is selected. An empty
            // tree gives null.
            var node = treeView.SelectedNode;

            if (node == null)
            {
                if (treeView.Nodes.Count > 0)
                {
                    node = treeView.Nodes[0];
                }
                else { return null; }
            }

            return node;
        }

        /// <summary>
        /// Method to make a simple search through the nodes
        /// </summary>
        /// <param name="treeView"></param>
        /// <param name="text">The text to search</param>
        public static bool SimpleSearch(this TreeView treeView, string text)
        {
            var start = treeView.GetStartNodeToSearch();

            if (start == null)
            {
                return false;
            }

            // Case-insensitive match using current-culture lower casing.
            Func<TreeNode, Boolean> predicate = node => node.Text.ToLower().Contains(text.ToLower());

            var found = Search(start, predicate);
            // When nothing matches, the selection stays on or moves to the start node.
            treeView.SelectedNode = found ?? start;

            return found != null;
        }

        #endregion

        #region Internals
        /// <summary>
        /// Do a round trip over each item.
        /// </summary>
        /// <param name="start"></param>
        /// <returns></returns>
        private static IEnumerable<TreeNode> RoundTrip(TreeNode start)
        {
            // Pre-order walk that wraps from the last node back to the first root and stops on
            // returning to start. Start is yielded last, so the search finds the next match after
            // the selection, and finds the selection only if it is the sole match.
            var current = start;

            do
            {
                if (current.Nodes.Count > 0)
                {
                    current = current.Nodes[0];
                }
                else if (current.NextNode != null)
                {
                    current = current.NextNode;
                }
                else
                {
                    // Climbs to the nearest ancestor that has a next sibling.
                    var node = current;
                    do
                    {
                        node = node.Parent;
                    } while (node != null && node.NextNode == null);

                    // With no such ancestor, the end of the tree is reached and the walk wraps to
                    // the first root.
                    current = (node != null) ? node.NextNode : current.TreeView.Nodes[0];
                }


                yield return current;
            } while (current != start);

        }

        /// <summary>
        /// Search in <see cref="TreeView"/> and returns per object finding.
        /// </summary>
        /// <param name="start">The start node.</param>
        /// <param name="predicate">The predicate.</param>
        /// <returns>Node which will be searched for the node or null</returns>
        private static TreeNode Search(TreeNode start, Func<TreeNode, Boolean> predicate)
        {
            return RoundTrip(start).FirstOrDefault(predicate);
        }

        #endregion
    }
}
