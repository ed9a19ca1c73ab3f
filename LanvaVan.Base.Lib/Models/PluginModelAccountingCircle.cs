/*
 * Four record models that together rebuild a booked accounting circle: the circle, its data
 * states, its rows and each row's accounts per side. Each child model reads its parent through an
 * id column and attaches itself to that parent in AfterSelect. The circle model also links a
 * cancellation with the circle it cancels, in both directions.
 */
using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Base.Lib
{
    /// <summary> Die gebuchten Kreise; ein Storno verweist auf den stornierten Kreis, der ihn dann kennt. </summary>
    public class PluginModelAccountingCircle : PluginModelRecord<AccountingCircle>
    {
        public PluginModelAccountingCircle()
            : base("accounting_circle", "accounting_unit:id", "assessment:id", "document_type:id", "id_canceled:id", "source_reference:id")
        {
        }

        protected override AccountingCircle RowToObject()
        {
            // The fourth constructor argument is null on load. The source reference is set
            // afterwards on Source. IdCanceled stays null for a circle that cancels nothing.
            var circle = new AccountingCircle(Read<IAccountingUnit>("accounting_unit"), Read<Assessment>("assessment"), Read<IDocumentType>("document_type"), null)
            {
                IdCanceled = ReadNullableInt(Reader.GetOrdinal("id_canceled"))
            };
            circle.Source.Reference = ReadInt(Reader.GetOrdinal("source_reference"));
            return circle;
        }

        protected override object[] ObjectToInsertParams(AccountingCircle circle) =>
            new object[] { circle.AccountingUnit, circle.Assessment, circle.DocumentType, circle.IdCanceled, circle.Source.Reference };

        protected override void AfterSelect(AccountingCircle circle)
        {
            if (circle.IdCanceled.HasValue)
            {
                // Only the cancelling circle stores the link; IdCanceling is not a column and is
                // rebuilt here on every load. Example: circle 12 with id_canceled 7 sets
                // IdCanceling of circle 7 to 12.
                Lookup<AccountingCircle>(circle.IdCanceled.Value).IdCanceling = circle.Id;
            }
        }
    }

    /// <summary> Die Datenstände der gebuchten Kreise. </summary>
    public class PluginModelAccountingCircleData : PluginModelRecord<AccountingCircleData>
    {
        public PluginModelAccountingCircleData()
            : base("accounting_circle_data", "circle:id", "accounting_date:date", "document_date:date", "document_number:text", "text:text", "memo:text")
        {
        }

        protected override AccountingCircleData RowToObject()
        {
            return new AccountingCircleData(ReadDateTime(Reader.GetOrdinal("accounting_date")), ReadDateTime(Reader.GetOrdinal("document_date")), ReadString(Reader.GetOrdinal("document_number")),
                                            ReadString(Reader.GetOrdinal("text")), ReadString(Reader.GetOrdinal("memo")), null)
            {
                // Circle is set in the initializer, not the constructor, which takes no parent;
                // the last constructor argument is null on load.
                Circle = Read<AccountingCircle>("circle")
            };
        }

        protected override object[] ObjectToInsertParams(AccountingCircleData data) =>
            new object[] { data.Circle, data.AccountingDate, data.DocumentDate, data.DocumentNumber, data.Text, data.Memo };

        /// <summary>
        /// A circle can collect several data states, one for each row of this table that points to
        /// it.
        /// </summary>
        protected override void AfterSelect(AccountingCircleData data) => data.Circle.Add(data);
    }

    /// <summary> Die Zeilen der gebuchten Kreise mit ihrer Journalnummer. </summary>
    public class PluginModelAccountingCircleRow : PluginModelRecord<AccountingCircleRow>
    {
        public PluginModelAccountingCircleRow()
            : base("accounting_circle_row", "circle:id", "amount:amount", "accounting_unit:id", "amount_accounting_unit:amount", "journal:id")
        {
        }

        protected override AccountingCircleRow RowToObject()
        {
            // A row carries its own accounting unit and a second amount in that unit, apart from
            // the circle's unit.
            return new AccountingCircleRow(Read<AccountingCircle>("circle"), ReadDecimal(Reader.GetOrdinal("amount")), Read<IAccountingUnit>("accounting_unit"),
                                           ReadDecimal(Reader.GetOrdinal("amount_accounting_unit")))
            {
                // journal is nullable, so a row that has no journal number yet loads with Journal
                // null.
                Journal = ReadNullableInt(Reader.GetOrdinal("journal"))
            };
        }

        protected override object[] ObjectToInsertParams(AccountingCircleRow row) =>
            new object[] { row.AccountingCircle, row.Amount, row.AccountingUnit, row.AmountAccountingUnit, row.Journal };

        protected override void AfterSelect(AccountingCircleRow row) => row.AccountingCircle.Add(row);
    }

    /// <summary> Die Konten der Zeilen, je Seite. </summary>
    public class PluginModelAccountingRowAccount : PluginModelRecord<AccountingRowAccount>
    {
        public PluginModelAccountingRowAccount()
            : base("accounting_row_account", "row:id", "side:text", "account:id")
        {
        }

        protected override AccountingRowAccount RowToObject()
        {
            // side is stored as text and read into AccountingSide. The account can be any
            // IAccount, whether main, open item or internal.
            return new AccountingRowAccount(Read<AccountingCircleRow>("row"), ReadEnum<AccountingSide>(Reader.GetOrdinal("side")), Read<IAccount>("account"));
        }

        protected override object[] ObjectToInsertParams(AccountingRowAccount rowAccount) => new object[] { rowAccount.AccountingRow, rowAccount.Side, rowAccount.Account };

        /// <summary>
        /// AccountingRow is cast to AccountingCircleRow before the add. A row of any other class
        /// throws InvalidCastException.
        /// </summary>
        protected override void AfterSelect(AccountingRowAccount rowAccount) => ((AccountingCircleRow)rowAccount.AccountingRow).Add(rowAccount);
    }
}
