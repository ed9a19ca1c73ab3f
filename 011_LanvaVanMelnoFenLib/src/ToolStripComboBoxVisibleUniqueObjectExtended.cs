/*
 * Wraps a ComboBoxVisibleUniqueObjectExtended so that it can sit in a tool strip. Each property,
 * method and event of the host forwards straight to the hosted combo box, and none keeps state of
 * its own. The events use custom add and remove accessors, so subscribers are attached to the
 * combo box's own events, and their sender is whatever the combo box passes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace LanvaVan.MelnoFen.Lib
{
    public class ToolStripComboBoxVisibleUniqueObjectExtended : ToolStripControlHost
    {
        public event EventHandler AvailableItemsChanged
        {
            add { ComboBox.AvailableItemsChanged += value; }
            remove { ComboBox.AvailableItemsChanged -= value; }
        }

        public event EventHandler Changed
        {
            add { ComboBox.Changed += value; }
            remove { ComboBox.Changed -= value; }
        }

        public event EventHandler SelectedChanged
        {
            add { ComboBox.SelectedChanged += value; }
            remove { ComboBox.SelectedChanged -= value; }
        }

        /// <summary>
        /// Creates the hosted combo box itself. The ComboBox property relies on Control always
        /// being of this type.
        /// </summary>
        public ToolStripComboBoxVisibleUniqueObjectExtended()
            : base(new ComboBoxVisibleUniqueObjectExtended())
        {
        }

        public bool AutoUpdate
        {
            get { return ComboBox.AutoUpdate; }
            set { ComboBox.AutoUpdate = value; }
        }

        /// <summary>
        /// Hides the inherited member of the same name and casts Control back to the concrete combo
        /// type. The cast holds because the constructor is the only place that sets the hosted
        /// control.
        /// </summary>
        private new ComboBoxVisibleUniqueObjectExtended ComboBox
        {
            get { return (ComboBoxVisibleUniqueObjectExtended) Control; }
        }

        public int MinDropDownWidth
        {
            get { return ComboBox.MinDropDownWidth; }
            set { ComboBox.MinDropDownWidth = value; }
        }

        public bool ReadOnly
        {
            get { return ComboBox.ReadOnly; }
            set { ComboBox.ReadOnly = value; }
        }

        public INumberNameDescriptionObject Selected
        {
            get { return ComboBox.Selected; }
            set { ComboBox.Selected = value; }
        }

        public int SelectedIndex
        {
            get { return ComboBox.SelectedIndex; }
            set { ComboBox.SelectedIndex = value; }
        }

        public void Add(INumberNameDescriptionObject visibleUniqueObject)
        {
            ComboBox.Add(visibleUniqueObject);
        }

        /// <summary>
        /// Adds a typed sequence in one call; the class constraint matches the combo box's own
        /// overload.
        /// </summary>
        public void Add<T>(IEnumerable<T> enumerable) where T : class, INumberNameDescriptionObject
        {
            ComboBox.Add(enumerable);
        }

        public void Clear()
        {
            ComboBox.Clear();
        }

        public void CloseCombo()
        {
            ComboBox.CloseCombo();
        }

        public bool Contains(INumberNameDescriptionObject obj)
        {
            return ComboBox.Contains(obj);
        }

        /// <summary>
        /// Returns whatever the combo box returns for the list it was given.
        /// </summary>
        public List<T> CopyValues<T>(List<T> targetList) where T : class, INumberNameDescriptionObject
        {
            return ComboBox.CopyValues(targetList);
        }

        public void OpenCombo()
        {
            ComboBox.OpenCombo();
        }

        public void Remove(INumberNameDescriptionObject visibleUniqueObject)
        {
            ComboBox.Remove(visibleUniqueObject);
        }
    }
}
