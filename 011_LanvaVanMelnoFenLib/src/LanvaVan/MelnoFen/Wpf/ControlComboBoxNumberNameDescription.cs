namespace LanvaVan.MelnoFen.Wpf
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Media;

    using LanvaVan.MelnoFen.Lib;

    public partial class ControlComboBoxNumberNameDescription : UserControl
    {
        /// <summary>
        /// The Text, that is in <see cref="TextBox" />, when F3 was pressed.
        /// </summary>
        private string _filterText;

        public ControlComboBoxNumberNameDescription()
        {
            this.InitializeComponent();

            this.SizeChanged += _grid_SizeChanged;
        }

        /// <summary>
        /// The popup follows the control's width, plus its right margin and 5 extra pixels.
        /// </summary>
        private static void _grid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Searches the whole visual tree of the control, so the first element named PART_Popup
            // is used.
            var popup = FindVisualChildByName<Popup>(sender as DependencyObject, "PART_Popup");

            // reset Width
            popup.Width = e.NewSize.Width + popup.Margin.Right + 5;
        }

        private void comboBox_KeyDown(object sender, KeyEventArgs e)
        {
            // F3 acts only while a DataContext is set, and it takes the current combo box text as
            // the filter.
            if (e.Key == Key.F3 && this.DataContext != null)
            {
                var itemsView = CollectionViewSource.GetDefaultView(this._comboBox.ItemsSource);

                this._filterText = this._comboBox.Text;
                // Filter aufbauen
                itemsView.Filter = this._filterText.Length > 0 ? this.IsMatch : (Predicate<object>)null;
                // Refresh, sodass der aktualisierte Filter angewendet wird
                itemsView.Refresh();
                // Opening the drop-down right away shows the filtered items.
                this._comboBox.IsDropDownOpen = true;
            }
            else if (e.Key == Key.F2)
            {
                // toggle state
                this._comboBox.IsDropDownOpen = !this._comboBox.IsDropDownOpen;
            }
        }
        /// <summary>
        /// Findet das erste Objekt in den VisualChilds in <paramref name="parent"/>, dessen Name mit <paramref name="name"/> übereinstimmt
        /// </summary>
        /// <typeparam name="T">Objekttype, der zurückgeliefert werden soll</typeparam>
        /// <param name="parent">Parentobjekt in dessen VisualTree zu suchen ist.</param>
        /// <param name="name">Name des Childelements</param>
        /// <returns>Gibt das erste Childelement zurück, dessen Name gleich <paramref name="name"/> ist<br/>
        /// Gibt <see langword="default"/>(null) zurück, wenn kein Element gefunden wurde.</returns>
        private static T FindVisualChildByName<T>(DependencyObject parent, string name) where T : DependencyObject
        {
            // viele Childs iterieren
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                // Checks the child itself before its descendants, so a match closer to the top of
                // the tree wins over a deeper one.
                if (((string)child.GetValue(FrameworkElement.NameProperty)) == name)
                {
                    // Returns null when the named element is not of type T, and the search does
                    // not continue further.
                    return child as T;
                }
                T result = ControlComboBoxNumberNameDescription.FindVisualChildByName<T>(child, name);
                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }

        private bool IsMatch(object o)
        {
            INumberNameDescriptionObject a = o as INumberNameDescriptionObject;

            // Number must start with the filter text, and Name only has to contain it; both checks
            // are case-sensitive under the culture rules, and items not of the interface type are
            // hidden.
            return a is INumberNameDescriptionObject && (a.Number.StartsWith(this._filterText) || a.Name.Contains(this._filterText));
        }
    }
}
