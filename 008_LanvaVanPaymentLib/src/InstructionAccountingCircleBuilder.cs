/*
 * Turns payment instructions into accounting circles: either one batch circle with a paying row
 * per instruction, or one circle for a single instruction linked back to it by Id. Both paths post
 * the paying side through AddPayingAccountAndOpenItem. They add a difference row when the
 * instruction has a non-zero difference and the client's recent payment setting names a difference
 * account. PayingAccount and, after it, PayingOpenItem are optional state that redirect the paying
 * posting from the instruction's source to that account.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvaVan.Base.Lib;
using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Payment.Lib
{
	public class InstructionAccountingCircleBuilder
	{
		private readonly Base.Lib.IDocumentType _documentType;
		private readonly List<PaymentSetting> _settings;
		private readonly Base.Lib.IAccountingUnit _defAccountingUnit;
		private Base.Lib.IMainAccount _payingAccount;
		private Base.Lib.IOpenItemAccount _payingOpenItem;

		/// <summary>
		/// The accounting unit must be the default one; it is used for every row the builder
		/// creates.
		/// </summary>
		public InstructionAccountingCircleBuilder(Base.Lib.IAccountingUnit defAccountingUnit, Base.Lib.IDocumentType documentType, List<PaymentSetting> settings)
		{
			MelnoFen.Lib.Condition.ArgumentIsNotNull(defAccountingUnit, nameof(defAccountingUnit));
			MelnoFen.Lib.Condition.ArgumentIs(defAccountingUnit, u => u.IsDefault, nameof(defAccountingUnit));
			MelnoFen.Lib.Condition.ArgumentIsNotNull(documentType, nameof(documentType));
			MelnoFen.Lib.Condition.ArgumentIsNotNull(settings, nameof(settings));

			_defAccountingUnit = defAccountingUnit;
			_documentType = documentType;
			_settings = settings;
		}

		public Base.Lib.IMainAccount PayingAccount
		{
			get => _payingAccount;
			// Only accounts that use open items are accepted. Changing the account clears
			// PayingOpenItem, so set the account first and the open item after it.
			set
			{
				MelnoFen.Lib.Condition.ArgumentIs(value, a => a == null || a.UseOpenItems, nameof(value));

				_payingAccount = value;
				PayingOpenItem = null;
			}
		}

		public Base.Lib.IOpenItemAccount PayingOpenItem
		{
			get => _payingOpenItem;
			// The open item must belong to the current PayingAccount; null is always allowed.
			set
			{
				MelnoFen.Lib.Condition.ArgumentIs(value, op => op == null || op.MainAccount == PayingAccount, nameof(value));
				_payingOpenItem = value;
			}
		}

		/// <summary>
		/// The instruction list must be non-empty, and all instructions must come from the given
		/// mandatory client.
		/// </summary>
		public Base.Lib.AccountingCircle CreateAccountingCircle(Base.Lib.IMandatoryClient mandatoryClient, DateTime accountingDate, DateTime documentDate, string documentNumber, string accountingText, MelnoFen.Lib.User userCreation, List<Instruction> instructions)
		{
			MelnoFen.Lib.Condition.ArgumentIsNotNull(mandatoryClient, nameof(mandatoryClient));
			MelnoFen.Lib.Condition.ArgumentIsDate(accountingDate, nameof(accountingDate));
			MelnoFen.Lib.Condition.ArgumentIsNotNull(userCreation, nameof(userCreation));
			MelnoFen.Lib.Condition.ArgumentIsNotNull(instructions, nameof(instructions));
			MelnoFen.Lib.Condition.ArgumentsAreNotEmpty(instructions, nameof(instructions));
			MelnoFen.Lib.Condition.ArgumentsAre(instructions, i => i.Source.MandatoryClient == mandatoryClient, nameof(instructions));

			Base.Lib.AccountingCircle accountingAccountingCircle = new(_defAccountingUnit, null, _documentType, userCreation);
			// Null when no setting yields a difference account, which suppresses every difference
			// row.
			Base.Lib.IMainAccount difference = _settings.Where(s => s.MandatoryClient == mandatoryClient).Recent()?.Difference;

			foreach (Instruction instruction in instructions)
			{
				// A negative clearing marks an outgoing payment: the paying side becomes Active
				// and the amount is negated. For example, Paying -120 gives a row value of 120.
				bool outgoing = instruction.Clearing < 0;
				Base.Lib.IOpenItemAccount openItem = instruction.OpenItem;
				Base.Lib.IMainAccount opposite = instruction.OpenItem.MainAccount;
				Base.Lib.AccountingSide payingSide = outgoing ? Base.Lib.AccountingSide.Active : Base.Lib.AccountingSide.Passive;
				Base.Lib.AccountingSide oppositeSide = payingSide.Switch();
				decimal payment = outgoing ? -instruction.Paying : instruction.Paying;

				Base.Lib.AccountingCircleRow paying = new(accountingAccountingCircle, payment, _defAccountingUnit, payment);
				accountingAccountingCircle.Add(paying);

				// Here the opposite account, open item and mandate go on payingSide, while
				// AddPayingAccountAndOpenItem puts the paying account on the switched side.
				paying.Add(payingSide, opposite, openItem);
				if (instruction.Mandate != null)
				{
					paying.Add(payingSide, instruction.Mandate);
				}

				AddPayingAccountAndOpenItem(paying, oppositeSide, instruction);

				if (instruction.Difference != 0 && difference != null)
				{
					// Differenzzeile
					decimal differenceValue = oppositeSide.StepDown(instruction.Difference);
					Base.Lib.AccountingCircleRow differenceRow = new(accountingAccountingCircle, differenceValue, _defAccountingUnit, differenceValue);
					differenceRow.Add(payingSide, opposite);
					differenceRow.Add(oppositeSide, difference);
					AddOpenItemAndMandate(differenceRow, payingSide, instruction);

					// A new open item account is built for the difference account, from its open
					// item class or else from a new class of its open item account type. It is
					// tied to the difference account by an OpenItem rule.
					if (difference.UseOpenItems)
					{
						LanvaVan.Base.Lib.AccountClass accountClass = difference.OpenItemClass ?? new LanvaVan.Base.Lib.AccountClass(difference.OpenItemAccountType);
						LanvaVan.Base.Lib.OpenItemAccount openItemAccount = new(accountClass);
						openItemAccount.Add(new LanvaVan.Base.Lib.Rule(Base.Lib.RuleType.OpenItem, difference, openItemAccount));
						differenceRow.Add(oppositeSide, openItemAccount);
					}

					accountingAccountingCircle.Add(differenceRow);
				}
			}

			// Dates, document number and text are attached last, once all rows exist.
			Base.Lib.AccountingCircleData data = new(accountingDate, documentDate, documentNumber, accountingText, string.Empty, userCreation);
			accountingAccountingCircle.Add(data);

			return accountingAccountingCircle;
		}

		public Base.Lib.AccountingCircle CreateAccountingCircle(Instruction instruction)
		{
			MelnoFen.Lib.Condition.ArgumentIsNotNull(instruction, nameof(instruction));

			// The accounting date comes from Minimal over the instruction date and the
			// transmission date, using today when there is no timestamp.
			DateTime accountingDate = instruction.Date.Minimal(instruction.TransmissionTimestamp.GetValueOrDefault(DateTime.Today).Date);
			// Once transmitted, creator and creation time are taken from the order rather than
			// from the instruction.
			MelnoFen.Lib.User userCreation = instruction.Transmitted ? instruction.Order.UserCreation : instruction.UserCreation;
			DateTime timestamp = instruction.Transmitted ? instruction.Order.TimeCreation : instruction.TimeCreation;
			Base.Lib.IMandatoryClient mandatoryClient = instruction.Source.MandatoryClient;
			Base.Lib.IMainAccount difference = _settings.Where(s => s.MandatoryClient == mandatoryClient).Recent()?.Difference;

			Base.Lib.AccountingCircle accountingAccountingCircle = new(_defAccountingUnit, null, _documentType, userCreation)
			{
				TimeCreation = timestamp
			};
			accountingAccountingCircle.Source.Reference = instruction.Id;

			// The side follows the sign of Paying, and the row value is StepDown of Paying on that
			// side. Unlike the batch path, the opposite account goes on the switched side and the
			// paying account on payingSide.
			Base.Lib.AccountingSide payingSide = instruction.Paying.ToAccountingSide();
			Base.Lib.AccountingSide oppositeSide = payingSide.Switch();
			decimal payment = payingSide.StepDown(instruction.Paying);

			Base.Lib.AccountingCircleRow paying = new(accountingAccountingCircle, payment, _defAccountingUnit, payment);
			Base.Lib.IMainAccount opposite = instruction.OpenItem.MainAccount;

			paying.Add(oppositeSide, opposite);
			AddPayingAccountAndOpenItem(paying, payingSide, instruction);
			AddOpenItemAndMandate(paying, oppositeSide, instruction);

			accountingAccountingCircle.Add(paying);

			if (instruction.Difference != 0 && difference != null)
			{
				// Differenzzeile
				decimal differenceValue = payingSide.StepDown(instruction.Difference);
				Base.Lib.AccountingCircleRow differenceRow = new(accountingAccountingCircle, differenceValue, _defAccountingUnit, differenceValue);
				differenceRow.Add(oppositeSide, opposite);
				differenceRow.Add(payingSide, difference);
				AddOpenItemAndMandate(differenceRow, oppositeSide, instruction);

				if (difference.UseOpenItems)
				{
					// Here the open item account is built directly from the difference account,
					// with no class or rule.
					LanvaVan.Base.Lib.OpenItemAccount openItemAccount = new(difference);
					differenceRow.Add(payingSide, openItemAccount);
				}

				accountingAccountingCircle.Add(differenceRow);
			}

			// The document date equals the accounting date, and document number and text stay
			// empty.
			Base.Lib.AccountingCircleData data = new(accountingDate, accountingDate, string.Empty, string.Empty, string.Empty, userCreation)
			{
				TimeCreation = timestamp
			};
			accountingAccountingCircle.Add(data);

			return accountingAccountingCircle;
		}

		/// <summary>
		/// Without a PayingAccount the instruction's source is posted. Otherwise the PayingAccount
		/// is posted together with either the chosen open item or a new one for that account.
		/// </summary>
		private void AddPayingAccountAndOpenItem(Base.Lib.AccountingCircleRow paying, Base.Lib.AccountingSide payingSide, Instruction instruction)
		{
			if (PayingAccount == null)
			{
				paying.Add(payingSide, instruction.Source);
			}
			else
			{
				paying.Add(payingSide, PayingAccount);
				paying.Add(payingSide, PayingOpenItem ?? new Base.Lib.OpenItemAccount(PayingAccount));
			}
		}

		private static void AddOpenItemAndMandate(Base.Lib.AccountingCircleRow accountingRow, Base.Lib.AccountingSide accountingSide, Instruction instruction)
		{
			Base.Lib.IOpenItemAccount openItem = instruction.OpenItem;
			accountingRow.Add(accountingSide, openItem);

			if (instruction.Mandate != null)
			{
				accountingRow.Add(accountingSide, instruction.Mandate);
			}
		}
	}
}
