using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using LanvaVan.MelnoFen.Lib.Properties;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary>
    /// Eine magische Variable.
    /// </summary>
    public class Tag : IEquatable<Tag>
    {
        /// <summary>
        /// Name der Magischen Variablen.
        /// </summary>
        public readonly string Name;

        /// <summary>
        /// Gesetzter Wert.
        /// </summary>
        public readonly string Value;

        /// <summary>
        /// Erstellt eine neue Magische Variable. Dabei wird <paramref name="name"/> verwendet, optional
        /// mit dem Wert <paramref name="value"/>.
        /// </summary>
        public Tag(string name, string value = null)
        {
            Condition.ArgumentIsNotNull(name, "name");

            Name = name;
            // A null value is stored as empty, so Value is never null and HasValue reduces to a
            // length check.
            value = value ?? string.Empty;
            Value = value;
        }

        /// <summary>
        /// Wahr, wenn die magische Variable einen gesetzten Wert hat. Dies ist falsch, wenn ihr Wert zur Erzeugungszeit
        /// null ist.
        /// </summary>
        public bool HasValue => Value.Length > 0;

        /// <summary>
        /// Das gewünschte Format, das für diese variable verwenden werden soll.
        /// </summary>
        public TagFormat RequestedFormat { get; set; }

        /// <summary>
        /// Wahr, wenn Name = other.Name und (falls ein Wert gesetzt ist) Value = other.Value sind.
        /// Dabei werden die magischen Variablen ohne Berücksichtigung von Groß-, Kleinschreibung in der
        /// aktuellen Kultur verglichen.
        /// </summary>
        [SuppressMessage("Microsoft.Globalization", "CA1307:SpecifyStringComparison", MessageId = "System.String.Compare(System.String,System.String,System.StringComparison)")]
        [SuppressMessage("Microsoft.Globalization", "CA1309:UseOrdinalStringComparison", MessageId = "System.String.Compare(System.String,System.String,System.StringComparison)")]
        public bool Equals(Tag other)
        {
            if (other == null)
            {
                return false;
            }

            // This is a reference comparison, because the class does not overload ==.
            if (this == other)
            {
                return true;
            }

            // The values are compared only when this tag has a value; a tag without a value equals
            // any tag of the same name, so the relation is not symmetric.
            return HasValue
                     ? Name.ToUpper(CultureInfo.CurrentCulture) == other.Name.ToUpper(CultureInfo.CurrentCulture) &&
                       Value.ToUpper(CultureInfo.CurrentCulture) == other.Value.ToUpper(CultureInfo.CurrentCulture)
                     : Name.ToUpper(CultureInfo.CurrentCulture) == other.Name.ToUpper(CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Liefert eine wenig eindeutige Codenummer, was dem Wert des
        /// <see cref="Name"/> und dem Wert <see cref="Value"/> entspricht.
        /// </summary>
        public override int GetHashCode()
        {
            // The hash uses case-sensitive string hashes while Equals ignores case, so tags that
            // are equal may hash differently.
            return HasValue ? (Name.GetHashCode() ^ Value.GetHashCode()) : Name.GetHashCode();
        }

        /// <summary>
        /// Gibt an, ob die magische Variable in das Format Datum umgewandelt werden kann.
        /// </summary>
        public bool IsDateFormatPossible()
        {
            if (!HasValue)
            {
                return false;
            }

            DateTime dateTime;
            // Parsing uses the current culture, so the same value may pass on one machine and fail
            // on another.
            return DateTime.TryParse(Value, out dateTime);
        }

        /// <summary>
        /// Gibt an, ob die magische Variable in das Format Zahl umgewandelt werden kann.
        /// </summary>
        public bool IsNumericFormatPossible()
        {
            if (!HasValue)
            {
                return false;
            }

            decimal numeric;
            return decimal.TryParse(Value, out numeric);
        }

        /// <summary>
        /// Liefert <see cref="Name"/> wenn <see cref="HasValue"/> falsch ist. Ist <see cref="HasValue"/> wahr, dann wird
        /// eine Zeichenkette aus Name und Value geliefert.
        /// </summary>
        public override string ToString()
        {
            return (HasValue) ? (Name + Resources.TagValueSeparator + Value) : Name;
        }

        /// <summary>
        /// Gibt den magische Variablenwert in das Format Datum umgewandelt wieder. Diese Methode soll nur aufgerufen
        /// werden, wenn <see cref="HasValue"/> wahr und <see cref="IsDateFormatPossible()"/> wahr ist.
        /// </summary>
        public DateTime GetValueAsDateTime()
        {
            Condition.IsValidOperationIf(IsDateFormatPossible(), "Das Format Datum wird nicht unterstützt.");

            // Parses with the current culture, matching the check in IsDateFormatPossible.
            return DateTime.Parse(Value);
        }

        /// <summary>
        /// Gibt den magische Variablenwert in das Format Zahl umgewandelt wieder. Diese Methode soll nur aufgerufen
        /// werden, wenn <see cref="HasValue"/> wahr und <see cref="IsNumericFormatPossible()"/> wahr ist.
        /// </summary>
        public decimal GetValueAsDecimal()
        {
            Condition.IsValidOperationIf(IsNumericFormatPossible(), "Das Format Zahl wird nicht unterstützt.");

            return decimal.Parse(Value);
        }
    }
}
