/*
 * Scores how well a bank movement matches a payment instruction. The constructor works out six
 * hints once from the movement and the instruction. Rating then adds a fixed weight for each hint
 * that holds, and an end-to-end id match takes precedence over a uid found in the purpose.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using LanvaVan.Connectors.Lib;
using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Payment.Lib
{
    public sealed class InstructionEvidence : GenericEvidence
    {
        #region Constructors

        public InstructionEvidence(BankMovement movement, Instruction instruction) : base(movement)
        {
            Condition.ArgumentIsNotNull(movement, "movement");
            Condition.ArgumentIsNotNull(instruction, "instruction");
            Instruction = instruction;

            // Spaces are removed from the combined purpose so that a uid broken up by spaces still
            // matches.
            var allMovementPurpose = Movement.PurposeLines.Concat().Replace(" ", string.Empty);
            HintUidFound = allMovementPurpose.Contains(Instruction.Uid);
            HintUidFoundAtTheEnd = HintUidFound && allMovementPurpose.EndsWith(Instruction.Uid);
            HintAmountMatch = Movement.Amount == Instruction.Paying;
            HintDateMatch = Movement.EntryDate == Instruction.Date || 
                (Instruction.Transmitted && Movement.EntryDate == Instruction.Order.ExecutionDate);
            HintBankContactMatch = Movement.MatchBank(Instruction);
            HintEndToEndId = Movement.EndToEndId == Instruction.Uid;
        }

        #endregion

        public bool HintAmountMatch { get; }
		public bool HintBankContactMatch { get; }
		public bool HintDateMatch { get; }
		public bool HintEndToEndId { get; }
		public bool HintUidFound { get; }
		public bool HintUidFoundAtTheEnd { get; }

		#region Properties

		public Instruction Instruction { get; }
        
        public override decimal Rating
        {
            get
            {
                // Worked values: an end-to-end id match with all other hints gives 0.93 + 0.04 +
                // 0.02 + 0.01 = 1.00. A uid at the end plus a matching amount gives 0.9 + 0.01 +
                // 0.04 = 0.95. Without an id or uid hint, the rating stays at or below 0.07.
                var rating = 0.0m;
                if (HintEndToEndId)
                {
                    rating += 0.93m;
                }
                else if (HintUidFound)
                {
                    rating += 0.9m;
                    if (HintUidFoundAtTheEnd)
                    {
                        rating += 0.01m;
                    }
                }
                if (HintAmountMatch)
                {
                    rating += 0.04m;
                }
                if (HintDateMatch)
                {
                    rating += 0.02m;
                }
                if (HintBankContactMatch)
                {
                    rating += 0.01m;
                }
                return rating;
            }
        }

        #endregion
    }
}
