using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Payment.Lib
{
    /// <summary>
    /// Repräsentiert eine/n <see cref="Instruction"/> zugeordnete <see cref="BankMovement"/>.
    /// </summary>
    public sealed class InstructionExecution : UserCreatedObject
    {
        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="InstructionExecution"/> Klasse,
        /// mit den angegebenen Werten.
        /// </summary>
        /// <param name="bankMovement">Die <see cref="BankMovement"/>.</param>
        /// <param name="instruction">Die <see cref="Instruction"/>.</param>
        /// <exception cref="System.ArgumentNullException">
        /// <paramref name="bankMovement"/> is <see langword="null"/>.-oder-<para/>
        /// <paramref name="instruction"/> is <see langword="null"/>.
        /// </exception>
        public InstructionExecution(BankMovement bankMovement, Instruction instruction)
        {
            // Unlike the Booking setter, nothing here checks that the instruction does not already
            // have an execution. That check happens when it is assigned to Instruction.Execution.
            Condition.ArgumentIsNotNull(bankMovement, nameof(bankMovement));
            Condition.ArgumentIsNotNull(instruction, nameof(instruction));
            BankMovement = bankMovement;
            Instruction = instruction;
        }

        /// <summary>
        /// Ruft die Bankbewegung ab.
        /// </summary>
        public BankMovement BankMovement { get; }

        /// <summary>
        /// Ruft die Zahlungsanweisung ab.
        /// </summary>
        public Instruction Instruction { get; }
    }
}
