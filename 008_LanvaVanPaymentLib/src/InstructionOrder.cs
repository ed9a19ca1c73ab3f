using System;
using LanvaVan.Base.Lib;
using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Payment.Lib
{
	/// <summary>
	/// Repräsentiert eine/n <see cref="Instruction"/> zugeordnete/s Übermittlung (Orderbuch).
	/// </summary>
	public sealed class InstructionOrder : UserCreatedObject
	{
		/// <summary>
		/// Initialisiert eine neue Instanz der <see cref="InstructionOrder"/> Klasse,
		/// mit den angegebenen Werten.
		/// </summary>
		/// <param name="instruction">Die Zahlungsanweisung.</param>
		/// <param name="transmissionTime">Der Zeitpunkt der Übermittlung.</param>
		/// <param name="executionDate">Das Ausführungsdatum.</param>
		/// <param name="note">Die Notiz.</param>
		/// <exception cref="System.ArgumentNullException">
		/// -oder- Eine oder mehrere Argumente sind nicht angegeben.
		/// </exception>
		/// <exception cref="System.ArgumentException">
		/// -oder- Eine oder mehrere Argumente enthalten ungültige Angaben.
		/// </exception>
		public InstructionOrder(Instruction instruction, DateTime transmissionTime, DateTime executionDate, string note)
		{
			Condition.ArgumentIsNotNull(instruction, nameof(instruction));
			// Only the dates are compared, so sending later on the day of execution is allowed,
			// but a send date after the execution date is rejected.
			Condition.ArgumentIsInRangeIf(transmissionTime, t => t.Date <= executionDate.Date, nameof(transmissionTime), "Ausführungsdatum darf nicht vor Übermittlungsdatum liegen.");
			Instruction = instruction;
			TransmissionTime = transmissionTime;
			// Only the date part of the execution date is kept; the transmission time keeps its
			// time of day.
			ExecutionDate = executionDate.Date;
			Note = note;
		}
		/// <summary>
		/// Ruft das Ausführungsdatum ab.
		/// </summary>
		public DateTime ExecutionDate { get; private set; }
		/// <summary>
		/// Ruft die Zahlungsanweisung ab.
		/// </summary>
		public Instruction Instruction { get; private set; }
		/// <summary>
		/// Ruft die Notiz ab.
		/// </summary>
		public string Note { get; private set; }
		/// <summary>
		/// Ruft der Zeitpunkt der Übermittlung ab.
		/// </summary>
		public DateTime TransmissionTime { get; private set; }
	}
}
