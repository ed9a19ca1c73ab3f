using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Payment.Lib
{
    /// <summary>
    /// Records that a bank movement was booked in an accounting circle. It is deletable, and
    /// BankMovement.Booked treats a deleted booking as absent.
    /// </summary>
    public sealed class BankMovementBooking : UserDeletableObject
    {
        public BankMovementBooking(BankMovement bankMovement, int idAccountingCircle)
        {
            Condition.ArgumentIsNotNull(bankMovement, nameof(bankMovement));
            // Circle ids must be positive; 0 or negative values are rejected.
            Condition.ArgumentIsInRangeIf(idAccountingCircle, id => id > 0, "IdAccountingCircle", "");
            
            this.BankMovement = bankMovement;
            this.IdAccountingCircle = idAccountingCircle;
        }


        public BankMovement BankMovement { get; private set; }
        public int IdAccountingCircle { get; private set; }
    }
}
