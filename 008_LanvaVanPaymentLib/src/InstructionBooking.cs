using System;
using LanvaVan.Base.Lib;
using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Payment.Lib
{
    /// <summary>
    /// Repräsentiert eine Verbuchung einer Zahlungsanweisung mit Bankbewegung.
    /// </summary>
    public sealed class InstructionBooking : UserCreatedObject
    {
        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="InstructionBooking"/> Klasse,
        /// mit den angegebenen Werten.
        /// </summary>
        /// <param name="instruction">Die zu verbuchende Zahlungsanweisung.</param>
        /// <param name="contra">Das Gegenkonto der Differenz zur verbuchenden Zahlungsanweisung.</param>
        /// <param name="idAccountingCircle">Die Id des Buchungskreises, für welche die Operation zu verwenden ist.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="instruction"/> ist <see langword="null"/>.</exception>
        /// <exception cref="System.ArgumentNullException"><paramref name="contra"/> ist <see langword="null"/>.</exception>
        /// <exception cref="System.ArgumentException"><paramref name="idAccountingCircle"/> kleiner/gleich 0.</exception>
        public InstructionBooking(Instruction instruction, IOpenItemAccount contra, int idAccountingCircle)
        {
            Condition.ArgumentIsNotNull(instruction, nameof(instruction));
            Condition.ArgumentIsNotNull(contra, nameof(contra));
            // Zero and negative ids are rejected.
            Condition.ArgumentIs(idAccountingCircle, id => id > 0, nameof(idAccountingCircle), "Id des Buchungskreises muss größer als 0 sein.");
            Instruction = instruction;
            Contra = contra;
            IdAccountingCircle = idAccountingCircle;
        }

        /// <summary>
        /// Ruft das Gegenkonto ab.
        /// </summary>
        public IOpenItemAccount Contra { get; private set; }

        /// <summary>
        /// Ruft die Id des Buchungskreises ab.
        /// </summary>
        public int IdAccountingCircle { get; private set; }

        /// <summary>
        /// Ruft der Zahlungsanweisung ab.
        /// </summary>
        public Instruction Instruction { get; private set; }
    }
}
