using System;
using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Base.Lib
{
    /// <summary> Ein Datenstand eines Kontos. </summary>
    public class AccountData : NumberNameDescriptionData
    {
        public AccountData(IAccount account, string number, string name, string description, DateTime termStart, Category category,
                           SubtotalCondition subtotalCondition, bool isLocked, bool allowTags, bool createTags)
            : base(number, name, description, allowTags, createTags)
        {
            Account = account;
            TermStart = termStart;
            Category = category;
            SubtotalCondition = subtotalCondition;
            IsLocked = isLocked;
        }

        public IAccount Account { get; }

        public Category Category { get; }

        /// <summary> Das Konto ist gesperrt. </summary>
        public bool IsLocked { get; }

        public SubtotalCondition SubtotalCondition { get; }

        /// <summary> Beginn der Gültigkeit; bei einem Mandat das Datum der Unterschrift. </summary>
        public DateTime TermStart { get; }
    }
}
