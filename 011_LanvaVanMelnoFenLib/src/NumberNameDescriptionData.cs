using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using LanvaVan.MelnoFen.Lib.Properties;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary>
    /// Datenklasse für datengestützte
    /// Stammdatenklassen, die die Merkmale
    /// - Nummer
    /// - Name
    /// - Beschriebung
    /// haben.
    /// </summary>
    public class NumberNameDescriptionData : UserCreatedObject, INumberNameDescriptionObject, ITagHolderObject
    {
        private bool _allowTags;
        /// <summary>
        /// Starts empty rather than null, so AnyTag and HasTag work even when no tags were created.
        /// </summary>
        private Tag[] _tags = new Tag[0];

        /// <summary>
        /// Erzeugt einen neuen <see cref="NumberNameDescriptionData"/>.
        /// Mit <paramref name="number"/> wird die Nummer übergeben, mit <paramref name="name"/> der
        /// Name und mit <paramref name="description"/> die Beschriebung.
        /// Mit <paramref name="allowTags"/> wird gesteuert, ob die Zuordnung von Merkmalen (<see cref="Tag"/>) erlaubt
        /// ist oder nicht.
        /// Mit <paramref name="createTags"/> wird gesteuert, ob die im Merkmalfeld der Beschreibung zugeordneten
        /// Merkmale sofort erzeugt werden.
        /// </summary>
        public NumberNameDescriptionData(string number, string name, string description, bool allowTags = true, bool createTags = true)
        {
            Condition.ArgumentIsNotNull(number, "number");
            Condition.ArgumentIsNotNull(name, "name");
            Condition.ArgumentIsNotNull(description, "description");

            Number = number;
            Name = name;
            Description = description;

            _allowTags = allowTags;

            // Tags are parsed only if both allowed and requested; otherwise the description keeps
            // any tag field unchanged.
            if (_allowTags && createTags)
            {
                CreateTags();
            }
        }
        
        /// <summary>
        /// Eine Zuordnung von Merkmalen (<see cref="Tag"/>) ist erlaubt.
        /// </summary>
        public virtual bool AllowTags
        {
            get { return _allowTags; }
            protected set { _allowTags = value; }
        }

        /// <summary>
        /// Wahr, wenn es eine zugeordneten Merkmale (<see cref="Tag"/>) gibt. Ist die Zuordnung nicht erlaubt,
        /// dann ist die Eigenschaft falsh.
        /// </summary>
        public bool AnyTag
        {
            get { return _tags.Any(); }
        }

        /// <summary>
        /// Beschreibung. Kann ein Merkmalfeld enthalten.
        /// </summary>
        [Display(ResourceType = typeof(Resources), Name = "DisplayNameDescription")]
        public string Description { get; private set; }

        /// <summary>
        /// Name.
        /// </summary>
        [Display(ResourceType = typeof(Resources), Name = "DisplayNameName")]
        public string Name { get; private set; }

        /// <summary>
        /// Nummer.
        /// </summary>
        [Display(ResourceType = typeof(Resources), Name = "DisplayNameNumber")]
        public string Number { get; private set; }

        /// <summary>
        /// Die Zeichenkette, die man geben muss, damit man über diese die Merkmale (<see cref="Tag"/>) ausfiltern
        /// kann.
        /// </summary>
        public string TagHolder => Description;

        /// <summary>
        /// Die zugeordneten Merkmale.
        /// </summary>
        public IEnumerable<Tag> Tags => _tags;

        /// <summary>
        /// Liest die zugeordneten Merkmale aus dem <see cref="TagHolder"/> (in dem Fall die Beschreibung) aus und
        /// erstellt sie als <see cref="Tag"/>.
        /// </summary>
        public void CreateTags()
        {
            // Throws when tags are not allowed.
            Condition.IsValidOperationIf(AllowTags);

            string marker = Resources.TagToken + Resources.TagTokenSeparator;
            if (TagHolder.Contains(marker))
            {
                // Everything after the last marker is taken as the tag field; the earlier parts
                // are joined back without the marker as the description.
                string[] parts = TagHolder.Split(new[] {marker}, StringSplitOptions.None);
                // The reversed sequence is folded by prepending, which restores the original order
                // of the pieces before the last marker.
                Description = parts.Reverse().Skip(1).Aggregate(string.Empty, (result, next) => next + result);

                string rawTags = parts.Last();
                // Calling this a second time parses the already shortened description, which no
                // longer holds the marker, so the tags stay unchanged.
                _tags = CreateTags(rawTags).ToArray();
            }
        }

        /// <summary>
        /// Liefert <see cref="Tag"/> mit dem gegebenen Namen.
        /// </summary>
        public Tag GetTag(string name)
        {
            Condition.IsValidOperationIf(HasTag(name), "Das Merkmal ist nicht zugeordnet");
            // Last is used, so with duplicate names the last parsed tag wins.
            return Tags.Last(t => t.Name == name);
        }

        /// <summary>
        /// Wandelt die gegebenen Zeichenkette in <see cref="Tag"/>s um.
        /// </summary>
        public static IEnumerable<Tag> CreateTags(string rawTags)
        {
            // Empty entries are dropped, so doubled separators create no empty tags.
            return rawTags.Split(new[] { Resources.TagSeparator }, StringSplitOptions.RemoveEmptyEntries)
                          .Select(CreateTag);
        }

        /// <summary>
        /// Gibt an, ob ein <see cref="Tag"/> mit dem übergeben Namen vorhanden ist.
        /// </summary>
        public bool HasTag(string name)
        {
            Condition.ArgumentIs(name, n => ! n.IsNullOrWhiteSpace(), "name");

            // The name comparison here is ordinal and case-sensitive, unlike Tag.Equals.
            return _tags.Any(t => t.Name == name);
        }

        /// <summary>
        /// Gibt an, ob ein <see cref="Tag"/> mit dem übergeben Namen und der mit der
        /// Zeichenkette vorhanden ist.
        /// </summary>
        public bool HasTag(string name, string value)
        {
            Condition.ArgumentIs(name, n => !n.IsNullOrWhiteSpace(), "name");
            Condition.ArgumentIsNotNull(value, "value");

            return _tags.Any(t => (t.Name == name) && (t.Value == value));
        }

        /// <summary>
        /// Wandelt das übergebne Merkmal in eine Zeichenkette um.
        /// </summary>
        public static string TagsToString(Tag[] tags)
        {
            Condition.ArgumentIsNotNull(tags, "tags");

            // The trailing separator is trimmed by character, so any of its characters at the end
            // of the last tag value are removed too.
            return tags.Aggregate(string.Empty, (result, next) => result + next + Resources.TagSeparator)
                       .TrimEnd(Resources.TagSeparator.ToCharArray());
        }

        /// <summary>
        /// Wandelt die zugeordneten Merkmale in eine Zeichenkette um.
        /// </summary>
        public string TagsToString()
        {
            return TagsToString(Tags.ToArray());
        }

        /// <summary>
        /// Wandelt das Objekt in eine Zeichenkette mit der Nummer und dem Namen um.
        /// </summary>
        public override string ToString()
        {
            return  Number + " - " + Name;
        }

        private static Tag CreateTag(string rawTag)
        {
            // Only the first value part is kept; a raw tag with several value separators loses the
            // rest.
            string[] parts = rawTag.Split(new[] { Resources.TagValueSeparator }, StringSplitOptions.RemoveEmptyEntries);
            return new Tag(parts[0], parts.Skip(1).FirstOrDefault());
        }
    }
}
