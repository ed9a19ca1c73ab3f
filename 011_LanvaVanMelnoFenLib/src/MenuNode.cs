/*
 * Builds a WinForms MenuStrip from a flat list of path nodes, each optionally bound to a plugin
 * function. Each node creates its ToolStripMenuItem on first access and reuses it afterwards.
 * CreateStrip sorts the nodes, puts each item under the item already made for its parent path, and
 * adds separators between sibling groups. A function's EnabledChanged is copied into Enabled, and
 * OnChanged pushes Enabled onto the item. A click runs BeforeExecute first and calls the function
 * with a copy of Context unless a handler cancelled.
 */
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Linq;
using System.Collections.Generic;
using System;
using System.Drawing;

namespace LanvaVan.MelnoFen.Lib
{
    public class MenuNode : PathNode
    {
        /// <summary>
        /// All handlers share one CancelEventArgs, so the Cancel value left after the last handler
        /// runs decides whether the function is called.
        /// </summary>
        public CancelEventHandler BeforeExecute;

        private readonly IPluginFunction _function;
        /// <summary>
        /// Kept private and copied on both get and set, so outside lists never alias the one passed
        /// to the function.
        /// </summary>
        private readonly ArrayList _context = new ArrayList();
        private ToolStripMenuItem _item = null;

        public MenuNode(string path, string caption, string description, Image image, bool enabled, Keys shortcutKeys) :
            base(path, path, caption, description, image, enabled)
        {
            ShortcutKeys = shortcutKeys;
        }

        public MenuNode(string path, IPluginFunction function)
            : this(path, function.Caption, function.Description, function.Image, function.Enabled, function.ShortcutKeys)
        {
            // Only Enabled is kept in step with the function after construction; caption, image
            // and shortcut are read once.
            _function = function;
            _function.EnabledChanged += Function_EnabledChanged;
        }

        public MenuNode(string path, string caption)
            : base(path, path, caption, null, null, true)
        { }

        public ArrayList Context
        {
            get { return new ArrayList(_context); }
            set
            {
                _context.Clear();

                if (value != null)
                {
                    _context.AddRange(value);
                }
            }
        }

        public IPluginFunction Function
        {
            get { return _function; }
        }

        public ToolStripMenuItem MenuItem
        {
            get
            {
                // Created once; afterwards only Enabled is pushed to the existing item, through
                // OnChanged.
                if (_item == null)
                {
                    _item = new ToolStripMenuItem();
                    _item.Text = Caption;
                    _item.ToolTipText = Description;

                    if (Image != null)
                    {
                        _item.Image = Image;
                    }

                    _item.ShortcutKeys = ShortcutKeys;

                    _item.Enabled = Enabled;

                    // Nodes without a function get no click handler, so clicking them calls
                    // nothing.
                    if (_function != null)
                    {
                        _item.Click += Item_Click;
                    }
                }
                return _item;
            }
        }

        public Keys ShortcutKeys { get; }

        public static Dictionary<string, MenuNode> RootDictionary
        {
            // Each read builds a new dictionary holding one new root node under the empty path.
            get { return new Dictionary<string, MenuNode> { { "", new MenuNode("", "") } }; }
        }

        public MenuNode Clone()
        {
            // The clone gets no menu item, BeforeExecute handlers or Context from this node.
            if (Function != null)
            {
                return new MenuNode(Path, Function);
            }
            else
            {
                return new MenuNode(Path, Caption, Description, Image, Enabled, ShortcutKeys);
            }
        }

        public static MenuStrip CreateStrip(List<MenuNode> nodes)
        {
            MenuStrip strip = new MenuStrip();
            Dictionary<string, ToolStripMenuItem> dictionary = new Dictionary<string, ToolStripMenuItem>();
            MenuNode before = null;

            // A parent's item must already be in the dictionary when its children come up; if a
            // parent path has no node or sorts after its child, the lookup throws
            // KeyNotFoundException.
            foreach (MenuNode node in nodes.OrderBy(n => n.Path).ThenBy(n => n.Caption))
            {
                // Only non-root paths are recorded, so duplicates are detected only among non-root
                // nodes.
                if (dictionary.ContainsKey(node.Path))
                {
                    throw new ArgumentException("doppelter Pfad: " + node.Path);
                }

                if (!node.IsRoot)
                {
                    var collection = (node.ParentPath == "") ? strip.Items : dictionary[node.ParentPath].DropDownItems;
                    // before is the last item added in sort order, not the last sibling: for a/x,
                    // a/x/c, a/y, a/y follows a/x/c, whose parent differs, so no separator is
                    // added even if a/x and a/y differ in Group.
                    if (before != null && before.ParentPath == node.ParentPath && before.Group != node.Group)
                    {
                        collection.Add(new ToolStripSeparator());
                    }

                    var newItem = node.MenuItem;
                    collection.Add(newItem);

                    dictionary.Add(node.Path, newItem);
                    before = node;
                }
            }

            return strip;
        }

        protected bool OnBeforeExecute()
        {
            var args = new CancelEventArgs();
            BeforeExecute?.Invoke(this, args);

            return !args.Cancel;
        }

        protected override void OnChanged()
        {
            if (_item != null)
            {
                // When the owning strip belongs to another thread, Invoke blocks until that thread
                // has applied the flag.
                if ((_item.Owner != null) && _item.Owner.InvokeRequired)
                {
                    _item.Owner.Invoke((MethodInvoker)(() => _item.Enabled = Enabled));
                }
                else
                {
                    _item.Enabled = Enabled;
                }
            }

            base.OnChanged();
        }

        private void Function_EnabledChanged(object sender, EventArgs e)
        {
            Enabled = _function.Enabled;
        }

        private void Item_Click(object sender, EventArgs e)
        {
            if (OnBeforeExecute())
            {
                _function.Call(Context);
            }
        }
    }
}
