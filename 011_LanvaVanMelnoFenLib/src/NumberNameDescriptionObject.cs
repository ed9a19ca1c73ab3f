using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using LanvaVan.MelnoFen.Lib.Properties;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary>
    /// Basisklasse für datengestützte
    /// Stammdatenklassen, die die Merkmale
    /// - Nummer
    /// - Name
    /// - Beschriebung
    /// haben.
    /// </summary>
    public abstract class NumberNameDescriptionObject<TData> : UserDeletableObject<TData>,
                                                               INumberNameDescriptionObject, ITagHolderObject
        where TData : class, INumberNameDescriptionObject, ITagHolderObject, IUserCreatedObject
    {
        /// <summary>
        /// Erzeugt eine Instanz des Basisstammdatenobjektes <see cref="NumberNameDescriptionObject{TData}"/>.
        /// </summary>
        protected NumberNameDescriptionObject(IUserDeletableObject parent) : base(parent) { }

        /// <summary>
        /// Erzeugt eine Instanz des Basisstammdatenobjektes <see cref="NumberNameDescriptionObject{TData}"/>.
        /// </summary>
        protected NumberNameDescriptionObject() { }

        /// <summary>
        /// Eine Zuordnung von Merkmalen (<see cref="Tag"/>) ist erlaubt.
        /// </summary>
        public virtual bool AllowTags => FromLastData(d => d.AllowTags, true);

        /// <summary>
        /// Beschreibung. Kann ein Merkmalfeld enthalten.
        /// </summary>
        [Display(ResourceType = typeof(Resources), Name = "DisplayNameDescription")]
        public virtual string Description => FromLastData(d => d.Description, string.Empty);

        /// <summary>
        /// Name.
        /// </summary>
        [Display(ResourceType = typeof(Resources), Name = "DisplayNameName")]
        public virtual string Name => FromLastData(d => d.Name, string.Empty);

        /// <summary>
        /// Nummer.
        /// </summary>
        [Display(ResourceType = typeof(Resources), Name = "DisplayNameNumber")]
        public virtual string Number => FromLastData(d => d.Number, string.Empty);

        /// <summary>
        /// Wandelt das Objekt in eine Zeichenkette mit der Nummer und dem Namen um.
        /// </summary>
        public override string ToString()
        {
            // Falls back from number and name, to name alone, to the base text when both are
            // blank.
            return !String.IsNullOrWhiteSpace(Number)
                ? Number + " - " + Name
                : (!String.IsNullOrWhiteSpace(Name) ? Name : base.ToString());
        }

        #region ITagHolderObject

        /// <summary>
        /// Liefert <see cref="Tag"/> mit dem gegebenen Namen.
        /// </summary>
        public Tag GetTag(string name)
        {
            // Checked first so a missing tag throws here instead of inside the data object.
            Condition.IsValidOperationIf(HasTag(name), "Das Merkmal ist nicht zugeordnet");
            return FromLastData(d => d.GetTag(name));
        }

        /// <summary>
        /// Gibt an, ob ein <see cref="Tag"/> mit dem übergeben Namen vorhanden ist.
        /// </summary>
        public bool HasTag(string name)
        {
            Condition.ArgumentIs(name, n => !n.IsNullOrWhiteSpace(), "name");

            // A false AllowTags hides tags even when the last data object still holds some.
            return AllowTags && FromLastData(d => d.HasTag(name));
        }

        /// <summary>
        /// Gibt an, ob ein <see cref="Tag"/> mit dem übergeben Namen und der mit der
        /// Zeichenkette vorhanden ist.
        /// </summary>
        public bool HasTag(string name, string value)
        {
            Condition.ArgumentIs(name, n => !n.IsNullOrWhiteSpace(), "name");
            Condition.ArgumentIsNotNull(value, "value");

            return AllowTags && FromLastData(d => d.HasTag(name, value));
        }

        /// <summary>
        /// Wahr, wenn es eine zugeordneten Merkmale (<see cref="Tag"/>) gibt. Ist die Zuordnung nicht erlaubt,
        /// dann ist die Eigenschaft falsh.
        /// </summary>
        public bool AnyTag => FromLastData(d => d.AnyTag);

        /// <summary>
        /// Liest die zugeordneten Merkmale aus dem <see cref="TagHolder"/> (in dem Fall die Beschreibung) aus und
        /// erstellt sie als <see cref="Tag"/>.
        /// </summary>
        public void CreateTags()
        {
            ((ITagHolderObject) GetLast())?.CreateTags();
        }

        /// <summary>
        /// Wandelt die gegebenen Zeichenkette in <see cref="Tag"/>s um.
        /// </summary>
        public static IEnumerable<Tag> CreateTags(string rawTags)
        {
            // Delegates, so both classes parse tags identically.
            return NumberNameDescriptionData.CreateTags(rawTags);
        }

        /// <summary>
        /// Die Zeichenkette, die man geben muss, damit man über diese die Merkmale (<see cref="Tag"/>) ausfiltern
        /// kann.
        /// </summary>
        public string TagHolder => FromLastData(d => d.TagHolder, string.Empty);

        /// <summary>
        /// Die zugeordneten Merkmale.
        /// </summary>
        public IEnumerable<Tag> Tags => FromLastData(d => d.Tags);

        /// <summary>
        /// Wandelt die zugeordneten Merkmale in eine Zeichenkette um.
        /// </summary>
        public string TagsToString()
        {
            return FromLastData(d => d.TagsToString());
        }

        /// <summary>
        /// Wandelt das übergebne Merkmal in eine Zeichenkette um.
        /// </summary>
        public static string TagsToString(Tag[] tags)
        {
            return NumberNameDescriptionData.TagsToString(tags);
        }

        #endregion
    }
}
