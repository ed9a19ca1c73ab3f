/*
 * Carries the export state of one payment instruction. The execution date is held without its time
 * part, and the group, state and error text are set by the caller. Clone copies these values but
 * shares the same Instruction object.
 */
using LanvaVan.MelnoFen.Lib;
using System;

namespace LanvaVan.Payment.Lib
{
    public class ExportInfo
    {
        public ExportInfo(Instruction instruction) : this(instruction, DateTime.Today) { }
        public ExportInfo(Instruction instruction, DateTime executionDate)
        {
            Condition.ArgumentIsNotNull(instruction, nameof(instruction));
            this.Instruction = instruction;
            // Keeps only the date part, so 14:30 on a day becomes midnight of that day.
            this.ExecutionDate = executionDate.Date;
        }

        public string Error { get; set; }
        public DateTime ExecutionDate { get; private set; }
        public string Group { get; set; }
        public Instruction Instruction { get; }
        public ExportState State { get; set; }
        public string Uid => this.Instruction.Uid;


        public ExportInfo Clone()
        {
            // The constructor first sets today's date, and the initializer then overwrites it with
            // this object's date, which the private setter permits inside the class.
            return new ExportInfo(this.Instruction)
            {
                ExecutionDate = this.ExecutionDate,
                Error = Error,
                Group = this.Group,
                State = this.State
            };
        }
    }
}
