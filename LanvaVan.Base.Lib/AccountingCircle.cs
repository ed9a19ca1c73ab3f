using System;
using System.Collections.Generic;
using System.Linq;
using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Base.Lib
{
    /// <summary>
    /// Ein Buchungskreis (Beleg): versionierte Kopfdaten und Zeilen mit den Konten beider Seiten.
    /// Ein Entwurf bleibt dynamisch und wird als dynamische Daten gespeichert.
    /// </summary>
    public class AccountingCircle : UserDeletableObject<AccountingCircleData>
    {
        private readonly List<AccountingCircleRow> _rows = new List<AccountingCircleRow>();

        public AccountingCircle(IAccountingUnit accountingUnit, Assessment assessment, IDocumentType documentType, User userCreation)
            : base(userCreation)
        {
            AccountingUnit = accountingUnit;
            Assessment = assessment;
            DocumentType = documentType;
        }

        public IAccountingUnit AccountingUnit { get; }

        public Assessment Assessment { get; }

        public IDocumentType DocumentType { get; }

        public AccountingCircleSource Source { get; } = new AccountingCircleSource();

        public DateTime AccountingDate => FromLastData(d => d.AccountingDate);

        public DateTime DocumentDate => FromLastData(d => d.DocumentDate);

        public string DocumentNumber => FromLastData(d => d.DocumentNumber, string.Empty);

        public string Text => FromLastData(d => d.Text, string.Empty);

        public string Memo => FromLastData(d => d.Memo, string.Empty);

        /// <summary> Die kleinste Journalnummer der Zeilen; null, solange der Kreis nicht gebucht ist. </summary>
        public int? JournalMin => _rows.Min(r => r.Journal);

        /// <summary> Die Id des Kreises, den dieser storniert. </summary>
        public int? IdCanceled { get; internal set; }

        /// <summary> Die Id des Kreises, der diesen storniert. </summary>
        public int? IdCanceling { get; internal set; }

        /// <summary> Der Kreis ist ein Storno oder wurde storniert. </summary>
        public bool IsCancelation => IdCanceled.HasValue || IdCanceling.HasValue;

        public IMandatoryClient MandatoryClient => GetAccountingRowAccounts().Select(r => r.Account.Type.MandatoryClient).FirstOrDefault(c => c != null);

        public bool BooksAnyLockedAccount => GetLockedAccounts().Any();

        public IEnumerable<AccountingCircleRow> Rows => _rows.ToList();

        /// <summary> Die Id des Entwurfs in den dynamischen Daten. </summary>
        internal int? DraftId { get; set; }

        public void Add(AccountingCircleRow row)
        {
            Condition.ArgumentIsNotNull(row, nameof(row));
            _rows.Add(row);
        }

        public IEnumerable<AccountingRowAccount> GetAccountingRowAccounts(AccountDegree degree)
        {
            return GetAccountingRowAccounts().Where(r => r.AccountDegree == degree);
        }

        public IEnumerable<AccountingRowAccount> GetAccountingRowAccounts(AccountingSide side)
        {
            return GetAccountingRowAccounts().Where(r => r.Side == side);
        }

        public IEnumerable<IAccount> GetLockedAccounts()
        {
            return GetAccountingRowAccounts().Select(r => r.Account).Where(a => a.IsLocked).Distinct();
        }

        public IEnumerable<IOpenItemAccount> GetOpenItems()
        {
            return GetAccountingRowAccounts().Select(r => r.Account).OfType<IOpenItemAccount>().Distinct();
        }

        /// <summary> Ein Entwurf: dynamisch, als dynamische Daten gespeichert und nicht gebucht. </summary>
        public bool IsDraft()
        {
            return IsDynamic && DraftId.HasValue;
        }

        internal IEnumerable<AccountingRowAccount> GetAccountingRowAccounts()
        {
            return _rows.SelectMany(r => r.GetAccountingRowAccounts());
        }
    }
}
