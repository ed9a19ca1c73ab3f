using LanvaVan.MelnoFen.Lib;
using System.Collections.Generic;
using System.Linq;

namespace LanvaVan.Payment.Lib
{
    /// <summary>
    /// Repräsentiert das Ergebnis einer Exportoperation (im Hinblick auf eine oder mehrere Zahlungsanweisungen).
    /// </summary>
    public class ExportResult
    {
        /// <summary>
        /// Ruft den Exportinformationen der angegebenen Zahlungsanweisung ab.
        /// </summary>
        /// <param name="instruction">Die Zahlungsanweisung zum Ermitteln der Exportinformationen.</param>
        /// <returns>Die Exportinformationen, sofern angegeben, andernfalls <c>null</c>.</returns>
        public ExportInfo this[Instruction instruction]
        {
            // Uses reference equality on the instruction; since Add keeps at most one entry per
            // instruction, SingleOrDefault does not throw for entries added through Add or Merge.
            get { return _infos.SingleOrDefault(info => info.Instruction == instruction); }
        }

        /// <summary>
        /// Fügt die angegebenen Exportinformationen hinzu.
        /// </summary>
        /// <param name="info">Die Exportinformationen.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="info"/> ist <see langword="null"/>.</exception>
        public void Add(ExportInfo info)
        {
            // Add replaces rather than rejects: an existing entry for the same instruction is
            // removed first, so a later Add or Merge overwrites an earlier outcome.
            Condition.ArgumentIsNotNull(info, nameof(info));
            if (Contains(info.Instruction))
            {
                _infos.RemoveAll(i => i.Instruction == info.Instruction);
            }
            _infos.Add(info);
        }

        /// <summary>
        /// Fügt die angegebenen Zahlungsanweisungen als fehlgeschlagen hinzu.
        /// </summary>
        /// <param name="instructions">Zahlungsanweisungen.</param>
        /// <param name="error">Fehlerinformation.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="instructions"/> ist <see langword="null"/>.</exception>
        /// <exception cref="System.ArgumentException"><paramref name="instructions"/> enthält bereits enthaltene Zahlungsanweisung.</exception>
        public void AddFailure(IEnumerable<Instruction> instructions, string error)
        {
            // The sequence is materialized once, so the duplicate check and the loop below see the
            // same items even if the source is lazy.
            Instruction[] arr = instructions?.ToArray();

            Condition.ArgumentIsNotNull(arr, nameof(instructions));
            // Only entries already present are checked; duplicates inside the given sequence
            // itself pass this check and are all appended.
            Condition.ArgumentIs(arr, instr => instr.None(Contains), nameof(instructions), "Aufzählung enthält bereits enthaltene Zahlungsanweisung");

            foreach (var instruction in arr)
            {
                // Appends directly instead of calling Add, relying on the check above instead of
                // Add's replace logic.
                _infos.Add(new ExportInfo(instruction) { Error = error, State = ExportState.Failed });
            }
        }

        /// <summary>
        /// Fügt die angegebene Zahlungsanweisung als fehlgeschlagen hinzu.
        /// </summary>
        /// <param name="instruction">Zahlungsanweisung.</param>
        /// <param name="error">Fehlerinformation.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="instruction"/> ist <see langword="null"/>.</exception>
        /// <exception cref="System.ArgumentException"><paramref name="instruction"/> ist bereits enthalten.</exception>
        public void AddFailure(Instruction instruction, string error)
        {
            // Unlike the sequence overload there is no separate null check here, so a null
            // instruction reaches Contains, which throws ArgumentNullException.
            Condition.ArgumentIs(instruction, i => !Contains(i), nameof(instruction));
            Add(new ExportInfo(instruction) { State = ExportState.Failed, Error = error });
        }

        /// <summary>
        /// Fügt die angegebenen Zahlungsanweisungen als übersprungen hinzu.
        /// </summary>
        /// <param name="instructions">Zahlungsanweisungen.</param>
        /// <param name="error">Fehlerinformation..</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="instructions"/> ist <see langword="null"/>.</exception>
        /// <exception cref="System.ArgumentException"><paramref name="instructions"/> enthält bereits enthaltene Zahlungsanweisung.</exception>
        public void AddSkipped(IEnumerable<Instruction> instructions, string error)
        {
            Instruction[] arr = instructions?.ToArray();

            Condition.ArgumentIsNotNull(arr, nameof(instructions));
            // Same rule as in AddFailure: existing entries are rejected, but repeats within the
            // sequence are not.
            Condition.ArgumentIs(arr, instr => instr.None(Contains), nameof(instructions), "Aufzählung enthält bereits enthaltene Zahlungsanweisung");

            foreach (var instruction in arr)
            {
                _infos.Add(new ExportInfo(instruction) { Error = error, State = ExportState.Skipped });
            }
        }

        /// <summary>
        /// Fügt die angegebene Zahlungsanweisung als erfolgreich hinzu.
        /// </summary>
        /// <param name="instruction">Zahlungsanweisung.</param>
        /// <param name="group">Gruppe.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="instruction"/> ist <see langword="null"/>.</exception>
        /// <exception cref="System.ArgumentException"><paramref name="instruction"/> ist bereits enthalten.</exception>
        public void AddSuccess(Instruction instruction, string group)
        {
            Condition.ArgumentIsNotNull(instruction, nameof(instruction));
            // Success may not overwrite any earlier outcome; the instruction must be new to this
            // result.
            Condition.ArgumentIs(instruction, i => !Contains(i), nameof(instruction));
            Add(new ExportInfo(instruction) { State = ExportState.Success, Group = group });
        }

        /// <summary>
        /// Prüft, ob die angegebene Zahlungsanweisung in den Exportinformationen enthalten ist.
        /// </summary>
        /// <param name="instruction">Zahlungsanweisung.</param>
        /// <returns>true enthalten, sonst false.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="instruction"/> ist <see langword="null"/>.</exception>
        public bool Contains(Instruction instruction)
        {
            Condition.ArgumentIsNotNull(instruction, nameof(instruction));
            return _infos.Any(info => info.Instruction == instruction);
        }

        /// <summary>
        /// Ruft die fehlgeschlagenen Zahlungsanweisungen ab.
        /// </summary>
        /// <returns>Die fehlgeschlagenen Zahlungsanweisungen.</returns>
        public IEnumerable<ExportInfo> GetFailed()
        {
            // These queries are deferred, so entries added after the call still show up when the
            // result is enumerated.
            return _infos.Where(i => i.State == ExportState.Failed);
        }

        /// <summary>
        /// Ruft die vorbereiteten Zahlungsanweisungen ab.
        /// </summary>
        /// <returns>Die vorbereiteten Zahlungsanweisungen.</returns>
        public IEnumerable<ExportInfo> GetPrepared()
        {
            // No method in this class sets Prepared; such entries only come from ExportInfo
            // objects passed to Add or Merge.
            return _infos.Where(i => i.State == ExportState.Prepared);
        }

        /// <summary>
        /// Ruft die übersprungenen Zahlungsanweisungen ab.
        /// </summary>
        /// <returns>Die übersprungenen Zahlungsanweisungen.</returns>
        public IEnumerable<ExportInfo> GetSkipped()
        {
            return _infos.Where(i => i.State == ExportState.Skipped);
        }

        /// <summary>
        /// Ruft die erfolgreichen Zahlungsanweisungen ab.
        /// </summary>
        /// <returns>Die erfolgreichen Zahlungsanweisungen.</returns>
        public IEnumerable<ExportInfo> GetSucceeded()
        {
            return _infos.Where(i => i.State == ExportState.Success);
        }

        /// <summary>
        /// Mischt die angegebenen Exportergebnisse ein.
        /// </summary>
        /// <param name="results">Die Exportergebnisse.</param>
        public void Merge(params ExportResult[] results)
        {
            // Later results win: each item goes through Add, so an instruction present in several
            // results keeps the outcome of the last one merged.
            foreach (var result in results)
            {
                foreach (var item in result._infos)
                {
                    Add(item);
                }
            }
        }

        private readonly List<ExportInfo> _infos = new List<ExportInfo>();
    }
}
