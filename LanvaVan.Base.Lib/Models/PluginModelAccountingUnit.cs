/*
 * Maps accounting units to and from stored rows: RowToObject builds a unit from the current reader
 * row, and ObjectToInsertParams returns its values in the order of the column names given to the
 * base constructor.
 */
using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Base.Lib
{
    public class PluginModelAccountingUnit : PluginModelStored<AccountingUnit>
    {
        public PluginModelAccountingUnit()
            : base("accounting_unit", null, "number:text", "name:text", "description:text", "currency_symbol:text", "decimals:id", "is_default:text")
        {
            // Das Dokumentenarchiv (Teil 005) beobachtet das erste Laden.
            AutoLoad = true;
        }

        protected override AccountingUnit RowToObject()
        {
            // The is_default column is text, so bool.Parse turns it back into a flag and throws on
            // anything other than true or false.
            var unit = new AccountingUnit(Text("currency_symbol"), ReadInt(Reader.GetOrdinal("decimals")), bool.Parse(Text("is_default")));
            unit.Add(ReadNumberNameDescription());
            return unit;
        }

        protected override object[] ObjectToInsertParams(AccountingUnit unit) =>
            new object[] { unit.Number, unit.Name, unit.Description, unit.NumberFormatInfo.CurrencySymbol, unit.NumberFormatInfo.CurrencyDecimalDigits, unit.IsDefault };
    }
}
