/*
 * Tool strip with previous and next buttons that drive a ComponentBrowserNavigation. Clicking a
 * button calls the matching browse method. The navigation's Changed event then refreshes which
 * buttons are enabled and raises this strip's own Changed. Count, Current and Position are read
 * straight from the navigation.
 */
using LanvaVan.MelnoFen.Lib.Properties;
using System;
using System.Windows.Forms;

namespace LanvaVan.MelnoFen.Lib
{
    public sealed class ToolStripBrowserNavigation : ToolStrip
    {
        public event EventHandler Changed;

        private readonly ToolStripButton _buttonNext = new ToolStripButton(Resources.TextNext, Resources.ArrowNext) { DisplayStyle = ToolStripItemDisplayStyle.Image };
        
        private readonly ToolStripButton _buttonPrevious = new ToolStripButton(Resources.TextPrevious, Resources.ArrowPrevious) { DisplayStyle = ToolStripItemDisplayStyle.Image };

        private readonly ComponentBrowserNavigation _navigation = new ComponentBrowserNavigation();

        public ToolStripBrowserNavigation()
        {
            Items.Add(_buttonPrevious);
            Items.Add(_buttonNext);

            // Sets the initial enabled state before any navigation change has been raised, so the
            // buttons match the fresh navigation from the start.
            UpdateButtons();

            _navigation.Changed += _navigation_Changed;

            // The buttons only ask the navigation to move; their enabled state is refreshed
            // afterwards through _navigation_Changed.
            _buttonPrevious.Click += (a, b) => _navigation.BrowsePrevious();
            _buttonNext.Click += (a, b) => _navigation.BrowseNext();
        }

        public int Count
        {
            get { return _navigation.Count; }
        }

        public object Current
        {
            get { return _navigation.Current; }
        }

        public int Position
        {
            get { return _navigation.Position; }
        }

        private void OnChanged()
        {
            if (Changed != null)
            {
                Changed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Updates the buttons first, so handlers of Changed already see enabled states that match
        /// the new position.
        /// </summary>
        private void _navigation_Changed(object sender, EventArgs e)
        {
            UpdateButtons();
            OnChanged();
        }

        public void BrowseTo(object o)
        {
            _navigation.BrowseTo(o);
        }

        private void UpdateButtons()
        {
            _buttonPrevious.Enabled = _navigation.HasPrevious;
            _buttonNext.Enabled = _navigation.HasNext;
        }
    }
}
