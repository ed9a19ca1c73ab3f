/*
 * Groups the instructions of one open item into pairs of related consecutive instructions, or
 * leaves them standing alone. The constructor checks that the array is non-empty and that every
 * instruction shares the first one's open item. It then fills a dictionary that maps each kept
 * instruction to its partner, to itself, or to null. The status and getter methods all read that
 * dictionary. The getters with Accepted or Transmitted in their names accept only instructions
 * whose entry passes the matching status check.
 */
using System.Collections.Generic;
using System.Linq;
using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Payment.Lib
{
	public class OpenItemInstructionTracker
	{
		public OpenItemInstructionTracker(Instruction[] instructions)
		{
			Condition.ArgumentIsNotNull(instructions, nameof(instructions));
			Condition.ArgumentIs(instructions, ins=>ins.Any());

			var openItem = instructions[0].OpenItem;
			Condition.ArgumentIs(instructions, ins=>ins.All(i=>i.OpenItem == openItem));

			_instructions = instructions;
			// The walk goes in ascending Id order, while GetNextInstruction finds neighbours in
			// the array's original order.
			BuildUpAssignments(instructions.OrderBy(i=>i.Id).ToArray());
		}

		public Instruction[] GetInstructions()
		{
			// The keys hold every instruction except one that was consumed as the partner of the
			// instruction before it.
			return _assignments.Select(kvp=>kvp.Key).ToArray();
		}

		public bool IsSingleInstruction(Instruction instruction)
		{
			Condition.ArgumentIsNotNull(instruction, nameof(Instruction));
			Condition.ArgumentIs(instruction, i=>_assignments.ContainsKey(i));

			return GetIsSingleInstruction(instruction);
		}

		public bool HasCorrespondingInstruction(Instruction instruction)
		{
			Condition.ArgumentIsNotNull(instruction, nameof(instruction));

			// The dictionary indexer throws for an instruction that is not a key, such as a
			// consumed partner.
			return _assignments[instruction] != null;
		}

		public Instruction GetCorrespondingInstruction(Instruction instruction)
		{
			return _assignments[instruction];
		}

		public bool GetStatusAccepted(Instruction instruction)
		{
			if(_assignments[instruction] == null) {
				return false;
			}
			// True when the mapped instruction, whether a partner or the key itself, is ready to
			// execute or transmitted.
			return _assignments[instruction].ReadyToExecute ||
				_assignments[instruction].Transmitted;
		}

		public Instruction GetInstructionAccepted(Instruction instruction)
		{
			Condition.ArgumentIsNotNull(instruction, nameof(instruction));
			Condition.ArgumentIs(instruction, GetStatusAccepted);

			return _assignments[instruction];
		}

		public bool GetStatusTransmitted(Instruction instruction)
		{
			return _assignments[instruction]?.Transmitted ?? false;
		}

		public Instruction GetInstructionTransmitted(Instruction instruction)
		{
			Condition.ArgumentIsNotNull(instruction, nameof(instruction));
			Condition.ArgumentIs(instruction, GetStatusTransmitted);

			return _assignments[instruction];
		}

		void BuildUpAssignments(Instruction[] instructions)
		{
			// Example: A (Id 1) is related to B (Id 2), so A maps to B and skip drops B; a later C
			// with no relation maps to itself or to null.
			var skip = false;
			foreach(var instruction in instructions) {
				if(skip) {
					skip = false;
					continue;
				}
				if(GetIsSingleInstruction(instruction)) {
					_assignments.Add(instruction, null);
					// A standing-alone instruction maps to itself only when ready or transmitted,
					// otherwise to null.
					if(instruction.ReadyToExecute || instruction.Transmitted) {
						_assignments[instruction] = instruction;
					}
				}
				else {
					_assignments.Add(instruction, null);
					var followingInstruction = GetRelatedFollowingInstruction(instruction, instructions);
					if(followingInstruction != null) {
						_assignments[instruction] = followingInstruction;
						skip = true;
					}
				}
			}
		}

		bool GetIsSingleInstruction(Instruction instruction)
		{
			// A transmitted instruction that is not ready to execute always stands alone, even
			// when a related instruction follows it.
			if(instruction.Transmitted && !instruction.ReadyToExecute) {
				return true;
			}
			if(!HasRelatedFollowingInstruction(instruction)) {
				return true;
			}
			return false;
		}

		bool HasRelatedFollowingInstruction(Instruction instruction)
		{
			return GetRelatedFollowingInstruction(instruction, _instructions) != null;
		}

		Instruction GetRelatedFollowingInstruction(Instruction instruction, Instruction[] instructions)
		{
			var nextInstruction = GetNextInstruction(instruction);
			if(nextInstruction == null) {
				return null;
			}
			if(instruction.ExistRelationTo(nextInstruction)) {
				return nextInstruction;
			}
			return null;
		}

		Instruction GetNextInstruction(Instruction current)
		{
			// Returns the element after current in constructor order, or null when current is last
			// or not present.
			return _instructions.SkipWhile(i=>i != current).Skip(1).FirstOrDefault();
		}

		readonly Dictionary<Instruction, Instruction> _assignments = new Dictionary<Instruction, Instruction>();
		readonly Instruction[] _instructions;
	}
}
