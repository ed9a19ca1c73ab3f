using System;
using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Base.Lib
{
    /// <summary> Ein Datenstand der Kopfdaten eines Buchungskreises. </summary>
    public class AccountingCircleData : UserCreatedObject
    {
        public AccountingCircleData(DateTime accountingDate, DateTime documentDate, string documentNumber, string text, string memo, User userCreation)
            : base(userCreation)
        {
            AccountingDate = accountingDate;
            DocumentDate = documentDate;
            DocumentNumber = documentNumber;
            Text = text;
            Memo = memo;
        }

        public DateTime AccountingDate { get; }

        public DateTime DocumentDate { get; }

        public string DocumentNumber { get; }

        public string Text { get; }

        public string Memo { get; }

        /// <summary> Der Kreis, zu dem der Datenstand gespeichert wird. </summary>
        internal AccountingCircle Circle { get; set; }
    }
}
