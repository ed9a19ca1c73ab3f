/*
 * Base for evidence types: holds a required, non-null bank movement and leaves the match rating to
 * each subclass.
 */
using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Payment.Lib
{
    public abstract class GenericEvidence
    {
        protected GenericEvidence(BankMovement movement)
        {
            Condition.ArgumentIsNotNull(movement, nameof(movement));

            Movement = movement;
        }

        public BankMovement Movement { get; private set; }

        public abstract decimal Rating { get; }
    }
}
