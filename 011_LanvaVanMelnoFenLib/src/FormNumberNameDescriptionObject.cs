/*
 * Wraps ControlNumberNameDescription in a dialog and re-checks whether it can be accepted on every
 * property change of the control and whenever existing objects are added. Current decides the
 * mode: null means creating, otherwise that object is being edited. The status text shown on
 * success follows the mode.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary>
    /// Dialog zum Anlegen oder Bearbeiten von Nummer, Name und Beschreibung. OK ist möglich, sobald
    /// Nummer und Name gefüllt sind und die Nummer, falls verlangt, unter den übrigen Objekten
    /// eindeutig ist.
    /// </summary>
    public class FormNumberNameDescriptionObject : FormDialog
    {
        private readonly ControlNumberNameDescription _control = new ControlNumberNameDescription { Dock = DockStyle.Fill };
        private readonly List<INumberNameDescriptionObject> _objects = new List<INumberNameDescriptionObject>();
        /// <summary>
        /// The object being edited, or null when creating; it is excluded from the uniqueness
        /// check.
        /// </summary>
        private INumberNameDescriptionObject _current;

        public FormNumberNameDescriptionObject()
        {
            _panelContent.Controls.Add(_control);
            ClientSize = new System.Drawing.Size(480, 240);
            _control.PropertyChanged += (sender, e) => UpdateCanAccept();
        }

        public INumberNameDescriptionObject Current
        {
            get => _current;
            set
            {
                _current = value;
                _control.Set(value);
            }
        }

        public string DisplayDescription
        {
            get => _control.DisplayDescription;
            set => _control.DisplayDescription = value;
        }

        public string DisplayName
        {
            get => _control.DisplayName;
            set => _control.DisplayName = value;
        }

        public string DisplayNumber
        {
            get => _control.DisplayNumber;
            set => _control.DisplayNumber = value;
        }

        /// <summary>
        /// When false, duplicate numbers are allowed and the objects from Add are not consulted.
        /// </summary>
        public bool EnforceUniqueNumber { get; set; }

        public string StatusTextCanAcceptCreate { get; set; }

        public string StatusTextCanAcceptEdit { get; set; }

        /// <summary> Die vorhandenen Objekte, gegen die die Nummer geprüft wird. </summary>
        public void Add(IEnumerable<INumberNameDescriptionObject> objects)
        {
            _objects.AddRange(objects);
            // Re-checks at once, so a number already typed is tested against the newly added
            // objects.
            UpdateCanAccept();
        }

        public void SetNumberOfLinesTextboxDescription(int numberOfRows)
        {
            _control.SetNumberOfLinesTextboxDescription(numberOfRows);
        }

        protected override void UpdateCanAccept()
        {
            if (!_control.IsSufficient())
            {
                CanNotAccept("Nummer und Name müssen angegeben werden.");
            }
            else if (EnforceUniqueNumber && _objects.Any(o => o != _current && o.Number == DisplayNumber))
            {
                CanNotAccept("Die Nummer ist bereits vergeben.");
            }
            else
            {
                CanAccept(_current == null ? StatusTextCanAcceptCreate : StatusTextCanAcceptEdit);
            }
        }
    }
}
