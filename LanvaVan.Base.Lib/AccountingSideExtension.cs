namespace LanvaVan.Base.Lib
{
    public static class AccountingSideExtension
    {
        /// <summary> Die Gegenseite. </summary>
        public static AccountingSide Switch(this AccountingSide side)
        {
            return side == AccountingSide.Debit ? AccountingSide.Credit : AccountingSide.Debit;
        }

        /// <summary> Der Betrag mit dem Vorzeichen der Seite: amount * (int)side. </summary>
        public static decimal StepDown(this AccountingSide side, decimal amount)
        {
            return amount * (int)side;
        }

        /// <summary> Die Seite zum Vorzeichen: positiv ist Soll, sonst Haben. </summary>
        public static AccountingSide ToAccountingSide(this decimal amount)
        {
            return amount > 0 ? AccountingSide.Debit : AccountingSide.Credit;
        }
    }
}
