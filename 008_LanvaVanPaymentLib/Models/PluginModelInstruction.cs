/*
 * Maps payment instructions and three kinds of follow-up records (orders, executions and
 * bookings), each of which points to one instruction. For each follow-up, AfterSelect calls
 * AfterInsert, so a loaded record and a newly inserted one are attached in the same way. A record
 * becomes the instruction's Order, Execution or Booking only while the instruction is not yet
 * Transmitted, Executed or Booked.
 */
using LanvaVan.Base.Lib;
using LanvaVan.MelnoFen.Lib;
using LanvaVan.Connectors.Lib;

namespace LanvaVan.Payment.Lib
{
    /// <summary> Die Zahlungsanweisungen mit Zielbankverbindung, Von-Konto und UID. </summary>
    public class PluginModelInstruction : PluginModelStored<Instruction>
    {
        /// <summary>
        /// The second argument is null. The columns after it feed the Instruction constructor and
        /// the BankContact fields, except purpose, which comes last.
        /// </summary>
        public PluginModelInstruction()
            : base("instruction", null, "open_item:id", "mandate:id", "date:date", "clearing:amount", "paying:amount", "target_name:text", "target_account_number:text",
                   "target_bank:text", "target_bank_code_number:text", "target_bic:text", "target_iban:text", "target_owner:text", "source:id", "uid:text",
                   "ready_to_execute:text", "purpose:text")
        {
        }

        protected override Instruction RowToObject()
        {
            // The seven target_* columns form one BankContact; on insert they are written back
            // from the instruction's Target* properties.
            var target = new BankContact
            {
                Name = Text("target_name"), Number = Text("target_account_number"), Bank = Text("target_bank"), BankCodeNumber = Text("target_bank_code_number"),
                Bic = Text("target_bic"), Iban = Text("target_iban"), Owner = Text("target_owner")
            };
            // ready_to_execute is text and goes through bool.Parse, so only "True" or "False" load
            // (in any letter case, with surrounding blanks allowed); any other value throws
            // FormatException.
            return new Instruction(Read<IOpenItemAccount>("open_item"), Read<IInternalAccount>("mandate"), ReadDateTime(Reader.GetOrdinal("date")),
                                   ReadDecimal(Reader.GetOrdinal("clearing")), ReadDecimal(Reader.GetOrdinal("paying")), target, Read<IMainAccount>("source"), Text("uid"),
                                   bool.Parse(Text("ready_to_execute")))
            {
                // Purpose is not a constructor argument, so it is set after construction.
                Purpose = Text("purpose")
            };
        }

        /// <summary>
        /// The values follow the constructor's column list, from open_item through purpose, in the
        /// same order.
        /// </summary>
        protected override object[] ObjectToInsertParams(Instruction instruction) =>
            new object[]
            {
                instruction.OpenItem, instruction.Mandate, instruction.Date, instruction.Clearing, instruction.Paying, instruction.TargetName, instruction.TargetAccountNumber,
                instruction.TargetBank, instruction.TargetBankCodeNumber, instruction.TargetBic, instruction.TargetIban, instruction.TargetOwner, instruction.Source,
                instruction.Uid, instruction.ReadyToExecute, instruction.Purpose
            };
    }

    /// <summary> Die Übermittlungen der Zahlungsanweisungen; jede wird ihrer Zahlungsanweisung zugewiesen. </summary>
    public class PluginModelInstructionOrder : PluginModelRecord<InstructionOrder>
    {
        public PluginModelInstructionOrder()
            : base("instruction_order", "instruction:id", "transmission_time:time", "execution_date:date", "note:text")
        {
        }

        /// <summary>
        /// Transmission time and execution date are both read with ReadDateTime, although the
        /// columns are declared as time and date.
        /// </summary>
        protected override InstructionOrder RowToObject() =>
            new InstructionOrder(Read<Instruction>("instruction"), ReadDateTime(Reader.GetOrdinal("transmission_time")), ReadDateTime(Reader.GetOrdinal("execution_date")),
                                 ReadString(Reader.GetOrdinal("note")));

        protected override object[] ObjectToInsertParams(InstructionOrder order) => new object[] { order.Instruction, order.TransmissionTime, order.ExecutionDate, order.Note };

        protected override void AfterSelect(InstructionOrder order) => AfterInsert(order);

        protected override void AfterInsert(InstructionOrder order)
        {
            // An instruction already marked as transmitted keeps its current order; this order row
            // is then loaded but not attached.
            if (!order.Instruction.Transmitted)
            {
                order.Instruction.Order = order;
            }
        }
    }

    /// <summary> Die Ausführungen der Zahlungsanweisungen durch Bankbewegungen; jede wird ihrer Zahlungsanweisung zugewiesen. </summary>
    public class PluginModelInstructionExecution : PluginModelRecord<InstructionExecution>
    {
        public PluginModelInstructionExecution()
            : base("instruction_execution", "instruction:id", "bank_movement:id")
        {
        }

        /// <summary>
        /// The constructor takes the bank movement first, while the insert array lists the
        /// instruction first, as the columns do.
        /// </summary>
        protected override InstructionExecution RowToObject() => new InstructionExecution(Read<BankMovement>("bank_movement"), Read<Instruction>("instruction"));

        protected override object[] ObjectToInsertParams(InstructionExecution execution) => new object[] { execution.Instruction, execution.BankMovement };

        protected override void AfterSelect(InstructionExecution execution) => AfterInsert(execution);

        protected override void AfterInsert(InstructionExecution execution)
        {
            // An instruction already marked as executed keeps its current execution.
            if (!execution.Instruction.Executed)
            {
                execution.Instruction.Execution = execution;
            }
        }
    }

    /// <summary> Die Verbuchungen der Zahlungsanweisungen; jede wird ihrer Zahlungsanweisung zugewiesen. </summary>
    public class PluginModelInstructionBooking : PluginModelRecord<InstructionBooking>
    {
        public PluginModelInstructionBooking()
            : base("instruction_booking", "instruction:id", "contra:id", "id_accounting_circle:id")
        {
        }

        protected override InstructionBooking RowToObject() =>
            new InstructionBooking(Read<Instruction>("instruction"), Read<IOpenItemAccount>("contra"), ReadInt(Reader.GetOrdinal("id_accounting_circle")));

        protected override object[] ObjectToInsertParams(InstructionBooking booking) => new object[] { booking.Instruction, booking.Contra, booking.IdAccountingCircle };

        protected override void AfterSelect(InstructionBooking booking) => AfterInsert(booking);

        protected override void AfterInsert(InstructionBooking booking)
        {
            // An instruction already marked as booked keeps its current booking, the same as with
            // orders and executions.
            if (!booking.Instruction.Booked)
            {
                booking.Instruction.Booking = booking;
            }
        }
    }
}
