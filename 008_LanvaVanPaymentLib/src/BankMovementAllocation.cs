/*
 * Links a transmitted bank movement to the account it is thought to settle, with a rating between
 * 0 and 1. Each public constructor first runs the private one, which checks the movement and the
 * rating. It then fills in a different depth of target: a payment instruction, an open item, or
 * only a main account. When given an instruction or an open item, the main account is derived from
 * the open item.
 */
using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Payment.Lib
{
    public class BankMovementAllocation
    {
        public BankMovementAllocation(BankMovement movement, Instruction instruction, decimal rating) : this(movement, rating)
        {
            Condition.ArgumentIsNotNull(movement, nameof(movement));
            Condition.ArgumentIsNotNull(instruction, nameof(instruction));
            // Only instructions already transmitted can be matched.
            Condition.ArgumentIs<Instruction>(instruction, i => i.Transmitted, nameof(instruction), "Die Zahlungsanweisung muss übermittelt worden sein.");

            this.Instruction = instruction;

            // A booked instruction is matched through its booking's Contra item rather than the
            // instruction's own open item.
            this.OpenItem = instruction.Booked ? instruction.Booking.Contra : instruction.OpenItem;
            this.MainAccount = this.OpenItem.MainAccount;
        }
        public BankMovementAllocation(BankMovement movement, LanvaVan.Base.Lib.IOpenItemAccount openItem, decimal rating) : this(movement, rating)
        {
            Condition.ArgumentIsNotNull(movement, nameof(movement));
            Condition.ArgumentIsNotNull(openItem, nameof(openItem));

            this.OpenItem = openItem;
            this.MainAccount = openItem.MainAccount;
        }
        public BankMovementAllocation(BankMovement movement, LanvaVan.Base.Lib.IMainAccount mainAccount, decimal rating) : this(movement, rating)
        {
            Condition.ArgumentIsNotNull(movement, nameof(movement));
            Condition.ArgumentIsNotNull(mainAccount, nameof(mainAccount));
            // With only a main account, Instruction and OpenItem stay null, so that account must
            // keep open items.
            Condition.ArgumentIs<LanvaVan.Base.Lib.IMainAccount>(mainAccount, ma => ma.UseOpenItems, nameof(mainAccount), "Hauptkonto muss Offene Posten führen");

            this.MainAccount = mainAccount;
        }
        private BankMovementAllocation(BankMovement movement, decimal rating)
        {
            Condition.ArgumentIsNotNull(movement, nameof(movement));
            // Rating must lie in [0;1] inclusive, so 0 and 1 are both allowed.
            Condition.ArgumentIsInRangeIf(rating, rt => rt >= decimal.Zero && rt <= decimal.One, nameof(rating), "Wert muss im Intervall [0;1] liegen.");

            this.BankMovement = movement;
            this.Rating = rating;
        }


        public BankMovement BankMovement { get; }
        public Instruction Instruction { get; }
        public LanvaVan.Base.Lib.IMainAccount MainAccount { get; }
        public LanvaVan.Base.Lib.IOpenItemAccount OpenItem { get; }
        public decimal Rating { get; }
    }
}
