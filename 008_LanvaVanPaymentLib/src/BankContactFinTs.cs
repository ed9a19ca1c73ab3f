/*
 * Extends a bank contact with a FinTS account type class and a currency. The constructor copies
 * the plain contact's fields, and equality, hashing and ToData all include the two extra values.
 */
using LanvaVan.Connectors.Lib;
using LanvaVan.MelnoFen.Lib;
using Subsembly.FinTS;

namespace LanvaVan.Payment.Lib
{
    public sealed class BankContactFinTs : BankContact
    {
        public BankContactFinTs(BankContact bankContact, FinAcctTypeClass finAccountTypeClass, string currency)
        {
            Condition.ArgumentIsNotNull(bankContact, "bankContact");
            Initialize(bankContact);
            FinAccountTypeClass = finAccountTypeClass;
            Currency = currency;
        }

        public string Currency { get; }
        public FinAcctTypeClass FinAccountTypeClass { get; }

        public override bool Equals(object obj)
        {
            return Equals(obj as BankContactFinTs);
        }

        public bool Equals(BankContactFinTs other)
        {
            // Casting to object makes this a reference null test that skips any == overload.
            if ((object)other == null)
            {
                return false;
            }

            return
                base.Equals(other) &&
                FinAccountTypeClass == other.FinAccountTypeClass &&
                Currency == other.Currency;
        }

        public override int GetHashCode()
        {
            // Mixes the base hash, the type class and the currency with the multiplier 397, the
            // same three parts Equals compares; a null currency adds 0, and overflow wraps in the
            // default unchecked context.
            return
                (base.GetHashCode() * 397 ^
                 FinAccountTypeClass.GetHashCode()) * 397 ^
                (Currency?.GetHashCode() ?? 0);
        }

        public string ToData()
        {
            // The "G" format writes the enum member name, for example NOT_SPECIFIED, not its
            // number.
            return new[] { Number, FinAccountTypeClass.ToString("G"), Currency }.Concat(";");
        }

        void Initialize(BankContact bankContact)
        {
            Bank = bankContact.Bank;
            BankCodeNumber = bankContact.BankCodeNumber;
            Bic = bankContact.Bic;
            Iban = bankContact.Iban;
            Name = bankContact.Name;
            Number = bankContact.Number;
            Owner = bankContact.Owner;
        }
    }
}
