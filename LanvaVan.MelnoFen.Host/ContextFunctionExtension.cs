using System.Collections;
using System.Linq;
using LanvaVan.MelnoFen.Lib;
using LanvaVan.MelnoFen.Lib.Attributes;

namespace LanvaVan.MelnoFen.Host
{
    /// <summary>
    /// Der Eintrag einer Kontextfunktion im Kontextmenü: sichtbar, wenn der Kontext Objekte ihres
    /// Typs hält und CanExecute sie zulässt; Beschriftung und Bild folgen der Auswahl.
    /// </summary>
    public class ContextFunctionExtension<T> : ContextExtension where T : class
    {
        private readonly ContextFunctionConnector<T> _connector;

        public ContextFunctionExtension(ContextFunctionConnector<T> connector, ContextFunctionAttribute attribute)
        {
            _connector = connector;
            Category = attribute.Category;
            Rank = attribute.Rank;
            Shortcut = attribute.Shortcut;
            Access = true;
        }

        /// <summary> Das Ergebnis wird durchlaufen, denn eine Ausführung je Objekt geschieht erst dabei. </summary>
        public override void Execute()
        {
            var selection = Context?.GetAll<T>().ToList();
            if (selection != null && selection.Any() && _connector.CanExecute(selection))
            {
                if (_connector.Execute(selection) is IEnumerable results && !(results is string))
                {
                    foreach (var result in results)
                    {
                    }
                }
            }
        }

        protected override void Update()
        {
            var selection = Context?.GetAll<T>().ToList();
            Visible = selection != null && selection.Any() && _connector.CanExecute(selection);
            if (Visible)
            {
                Caption = _connector.GetCaption(selection);
                Image = _connector.GetImage(selection.First());
            }
            Enabled = Visible && Access;
            OnChanged();
        }
    }
}
