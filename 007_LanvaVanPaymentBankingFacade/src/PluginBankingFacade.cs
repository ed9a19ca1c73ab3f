/*
 * Sends payment instructions to bank data-exchange plugins and imports bank movements into the
 * model. Export groups instructions by the plugin chosen from the source account's type, prepares
 * each group, rejects groups that clash with stored instruction orders, then executes and books
 * what succeeded. UpdateMovements fetches movements from the plugin, reconciles them with stored
 * movements inside a new transaction scope, and saves them only when balances chain. Untransmitted
 * instructions are then matched to the saved movements. On a mismatch the user is shown a message
 * box and may send the received movements as JSON through exception reporting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Text;
using System.Transactions;
using System.Windows.Forms;
using Newtonsoft.Json;
using MelnoFen.Kernel.Attributes;
using MelnoFen.Kernel.Classes;
using LanvaVan.Base.Lib;
using LanvaVan.Payment.BankingFacade.Properties;
using LanvaVan.Payment.Lib;
using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Payment.BankingFacade
{
  /// <summary>
  /// Registers the access right that ProcessMovementsBalanceMismatch checks before it offers a
  /// balance adjustment.
  /// </summary>
  [AuthorizationItem(typeof(Resources), "AccessCaptionAdjustBalanceBankingAccount", "AccessDescriptionAdjustBalanceBankingAccount", "payment/adjust_balance_banking_account")]
  public sealed class PluginBankingFacade : Plugin, IPluginBankingFacade
  {
    [Requirement]
    public IPluginAuth PluginAuth { get; set; }
    [Requirement]
    public IPluginModelFacade PluginModelFacade { get; set; }
    [Requirement]
    public IPluginReportException PluginReportException { get; set; }
    [Requirement]
    public IPluginSaveOrdersAndBook PluginSaveOrdersAndBook { get; set; }
    [Requirement]
    public IPluginTransactionDataFacade PluginTransactionDataFacade { get; set; }

    /// <summary>
    /// Requires a non-null, non-empty list. Prepare runs once for the whole list before grouping.
    /// Each group is handled in its own try, so an exception in one group is turned into failures
    /// and the loop goes on with the next group.
    /// </summary>
    public ExportResult Export(List<Instruction> instructions)
    {
      Condition.ArgumentIsNotNull(instructions, nameof (instructions));
      Condition.ArgumentIs(instructions, list => list.Any(), nameof (instructions));
      ExportResult exportResult = new ExportResult();
      PluginSaveOrdersAndBook.Prepare(instructions);
      // GetPlugin sends instructions whose source account is a BankingAccountDta to the Dta plugin
      // and all others to the FinTs plugin, including instructions with no available account.
      foreach (IGrouping<IPluginBankDataExchange, Instruction> grouping in instructions.GroupBy(GetPlugin).ToList())
      {
        IPluginBankDataExchange pluginBankDataExchange = grouping.Key;
        // These flags record how far the group got, so the catch block can say in which phase the
        // exception occurred.
        bool analysed = false;
        bool saved = false;
        bool transmitted = false;
        try
        {
          ExportResult groupResult = pluginBankDataExchange.PrepareExport(grouping);
          List<Instruction> prepared = groupResult.GetPrepared().Select(info => info.Instruction).ToList();
          PluginModelFacade.Load<InstructionOrder>();
          // A prepared instruction that already has a stored InstructionOrder counts as a
          // conflict. The failure is then recorded for every instruction in the whole input list
          // not yet in the result, including those of groups still to come.
          if (PluginModelFacade.Select<InstructionOrder>().ToList().Select(order => order.Instruction).ToList().Intersect(prepared).Any())
          {
            exportResult.AddFailure(instructions.Where(i => !exportResult.Contains(i)), "Konflikt: Zahlungsanweisung(en) wurde(n) bereits früher ausgeführt.");
          }
          else if (prepared.None())
          {
            // Nothing was prepared, so the group's own result is merged to keep its failures, and
            // the plugin's preparation is cancelled.
            exportResult.Merge(groupResult);
            pluginBankDataExchange.CancelPreparedExport();
          }
          else
          {
            analysed = true;
            if (prepared.Any())
            {
              // Only instructions the plugin reports as succeeded are booked and saved. saved
              // becomes true only when at least one instruction succeeded.
              groupResult = pluginBankDataExchange.ExecutePreparedExport();
              transmitted = true;
              List<ExportInfo> succeeded = groupResult.GetSucceeded().ToList();
              PluginSaveOrdersAndBook.BookAndSaveOrders(succeeded);
              saved = succeeded.Any();
            }
            exportResult.Merge(groupResult);
          }
        }
        catch (Exception ex)
        {
          string str = "{0}";
          // An exception in PrepareExport leaves analysed false, one in ExecutePreparedExport
          // leaves transmitted false, and one in BookAndSaveOrders leaves saved false. Later
          // exceptions get the bare message.
          if (!analysed)
            str = "Bei der Analyse der Zahlungsanweisungen ist ein Fehler aufgetreten:\n{0}";
          else if (!transmitted)
            str = "Bei der Übermittlung der Zahlungsanweisung ist ein Fehler aufgetreten:\n{0}";
          else if (!saved)
            str = "Beim Speichern der übermittelten Daten ist ein Fehler aufgetreten.\nMöglicherweise wurde eine Zahlungsanweisung bereits ausgeführt.:\n{0}";
          exportResult.AddFailure(instructions.Where(i => !exportResult.Contains(i)), string.Format(str, ex.Message));
          // Cancels any preparation left behind, so the plugin holds no prepared export while the
          // next group is handled.
          if (pluginBankDataExchange.HasPreparedExport())
            pluginBankDataExchange.CancelPreparedExport();
        }
      }
      return exportResult;
    }

    /// <summary>
    /// Returns the movements it saved, or just an adjusting movement after a balance mismatch. The
    /// plugin fetch runs before the transaction scope opens.
    /// </summary>
    public IEnumerable<BankMovement> UpdateMovements(BankingAccount bankingAccount)
    {
      List<BankMovement> received = GetPlugin<IPluginBankDataExchange>(bankingAccount.ToBankingType()).GetMovements(bankingAccount).ToList();
      using (TransactionScope scope = new TransactionScope(TransactionScopeOption.RequiresNew, TimeSpan.Zero))
      {
        PluginModelFacade.Load<BankMovement>();
        List<BankMovement> existing = PluginModelFacade.Select<BankMovement>(m => m.Account == bankingAccount.Account).ToList();
        // The balance of the last received movement is the target that the reorder check below
        // must reach.
        decimal lastReceivedBalance = received.LastOrDefault().GetIfNotNull(bm => bm.Balance);
        BankMovement[] newMovements = existing.GetNewBankMovements(received).ToArray();
        BankMovement lastExistingBankMovement = existing.LastOrDefault();
        BankMovement firstNewBankMovement = newMovements.FirstOrDefault();
        if (lastExistingBankMovement != null && firstNewBankMovement != null)
        {
          // This is the balance before the first new movement. For example, Balance 1,000 with
          // Amount -200 gives 1,200, which must equal the last stored balance.
          decimal expectedBalance = firstNewBankMovement.Balance - firstNewBankMovement.Amount;
          bool balanceMatches = lastExistingBankMovement.Balance == expectedBalance;
          if (!balanceMatches)
          {
            // If the new amounts add up correctly but arrive in the wrong order, they are sorted
            // by entry date and their balances are recomputed. For example, a stored balance of
            // 1,200 with amounts +50 and -250 reaches a received balance of 1,000, and the
            // balances become 1,250 and then 1,000.
            if (lastExistingBankMovement.Balance + newMovements.Sum(bm => bm.Amount) == lastReceivedBalance)
            {
              decimal runningBalance = lastExistingBankMovement.Balance;
              // Ids 1..n record the received order and break ties between equal entry dates. After
              // sorting they are negated, so each Id ends up as minus its received position.
              int n = 0;
              foreach (BankMovement movement in newMovements)
                movement.Id = ++n;
              newMovements = newMovements.OrderBy(bm => bm.EntryDate).ThenBy(bm => bm.Id).ToArray();
              foreach (BankMovement movement in newMovements)
                movement.Id *= -1;
              foreach (BankMovement movement in newMovements)
              {
                runningBalance += movement.Amount;
                movement.Balance = runningBalance;
              }
              balanceMatches = true;
            }
            else if (newMovements.Any(m => m.PreBalance == lastExistingBankMovement.Balance && m.EntryDate >= lastExistingBankMovement.EntryDate))
            {
              // Drops the new movements that come before the first one whose PreBalance continues
              // the stored balance. balanceMatches stays false, so the date check below still
              // applies.
              newMovements = newMovements.SkipWhile(m => m.PreBalance != lastExistingBankMovement.Balance).ToArray();
              firstNewBankMovement = newMovements.First();
            }
            else
            {
              // The scope is disposed without Complete, so nothing from it is committed.
              // ProcessMovementsBalanceMismatch may still save an adjusting movement on its own.
              scope.Dispose();
              BankMovement adjustingMovement = ProcessMovementsBalanceMismatch(lastExistingBankMovement, firstNewBankMovement, expectedBalance, bankingAccount);
              ProcessError(received);
              return adjustingMovement == null ? new BankMovement[0] : new BankMovement[] {adjustingMovement};
            }
          }
          // Only reached when balances still don't match, that is, after the skip branch. A first
          // kept movement dated before the last stored one is rejected.
          if (lastExistingBankMovement.EntryDate > firstNewBankMovement.EntryDate && !balanceMatches)
          {
            scope.Complete();
            ShowMessageMovementDateMismatch(lastExistingBankMovement, firstNewBankMovement);
            ProcessError(received);
            return new List<BankMovement>();
          }
        }
        else if (lastExistingBankMovement == null && firstNewBankMovement != null)
        {
          // With no stored movements, the account's booked balance decides the start. The
          // SkipWhile stops at the first movement whose Balance equals the booked amount or whose
          // ValueDate is after its LastChange, and keeps that movement.
          QueryByDateFieldParameter byDateFieldParameter = new QueryByDateFieldParameter(bankingAccount.Account.MandatoryClient);
          byDateFieldParameter.Add(new AccountFilter(bankingAccount.Account));
          SimpleBalance balance = PluginTransactionDataFacade.GetSimpleBalances(byDateFieldParameter).FirstOrDefault();
          if (balance.GetIfNotNull(b => b.Amount, 0.0M) != 0.0M)
            newMovements = newMovements.SkipWhile(bm => bm.Balance != balance.Amount && bm.ValueDate <= balance.LastChange).ToList().ToArray();
        }
        // The scope is completed here even though nothing was saved in it. The message names the
        // dates when both boundary movements exist.
        if (!newMovements.IsBalanceContinuing())
        {
          scope.Complete();
          if (lastExistingBankMovement != null && firstNewBankMovement != null)
            ShowMessageMovementDateMismatch(lastExistingBankMovement, firstNewBankMovement);
          else
            ShowMessageMovementBalanceDiscontinuity();
          ProcessError(received);
          return new List<BankMovement>();
        }
        InstructionOrder[] instructionOrderArray = new InstructionOrder[0];
        if (newMovements.Any())
        {
          // The movements and the instruction orders derived from them are saved in the same
          // scope, so both commit together at Complete.
          PluginModelFacade.Save(newMovements.ToArray());
          instructionOrderArray = CorrectTransmissions(bankingAccount, newMovements).ToArray();
        }
        scope.Complete();
        ShowMessageUpdatedMovements(newMovements, instructionOrderArray);
        return newMovements;
      }
    }

    /// <summary>
    /// Returns true only when the user answers Yes.
    /// </summary>
    private static bool AskSendMovementsToLanvaVanSupport() => MessageBox.Show(Resources.QuestionTextSendBankMovementsToLanvaVan, Resources.MessageCaptionMovementMismatch, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;

    private IEnumerable<InstructionOrder> CorrectTransmissions(
      BankingAccount bankingAccount,
      IEnumerable<BankMovement> bankMovements)
    {
      // Takes each untransmitted instruction from this account, pairs it with the first movement
      // that passes IsSaveMatch, and creates an order dated on that movement's entry date.
      // Grouping keeps one order per instruction.
      InstructionOrder[] instructionOrderArray = PluginModelFacade.Select<Instruction>().Where(i => !i.Transmitted && i.Source == bankingAccount.Account).ToList().Select(instruction => (instruction, movement: bankMovements.FirstOrDefault(m => IsSaveMatch(m, instruction)))).Where(a => a.movement != null).Select(a => new InstructionOrder(a.instruction, a.movement.EntryDate, a.movement.EntryDate, "LostTransmissionCorrection")).GroupBy(io => io.Instruction).ToList().Select(gr => gr.First()).ToArray();
      if (instructionOrderArray.Any())
        PluginModelFacade.Save(instructionOrderArray);
      return instructionOrderArray;
    }

    /// <summary>
    /// Uses the last available account whose Account equals the instruction's source, or null if
    /// there is none.
    /// </summary>
    private BankingAccount GetBankingAccount(Instruction instruction) => PluginModelFacade.GetAvailable<BankingAccount>().LastOrDefault(a => a.Account == instruction.Source);

    private static MemoryStream GetJsonDataStream(IEnumerable<BankMovement> bankMovements)
    {
      MemoryStream memoryStream = new MemoryStream();
      // Writes one byte per character of the indented JSON, then returns a fresh stream over the
      // buffer, positioned at 0 for the attachment to read.
      byte[] source = JsonConvert.SerializeObject(bankMovements, Formatting.Indented, new JsonSerializerSettings()).ToCharArray().Select(Convert.ToByte).ToArray();
      memoryStream.Write(source, 0, source.Length);
      return new MemoryStream(memoryStream.GetBuffer());
    }

    private IPluginBankDataExchange GetPlugin(Instruction instruction) => GetPlugin<IPluginBankDataExchange>(GetBankingAccount(instruction) is BankingAccountDta ? BankingType.Dta : BankingType.FinTs);

    private TPlugin GetPlugin<TPlugin>(BankingType bankingType) where TPlugin : class, IPluginBankDataExchangeMethod
    {
      // Throws ArgumentException when no plugin of the requested type is registered for the
      // banking type.
      TPlugin plugin = TryGetPlugin<TPlugin>(bankingType);
      if (plugin == null)
        throw new ArgumentException(string.Format(Resources.MessageTextDataExchangePluginNotFound, bankingType, typeof (TPlugin)));
      return plugin;
    }

    private static bool IsSaveMatch(BankMovement movement, Instruction instruction)
    {
      InstructionEvidence instructionEvidence = new InstructionEvidence(movement, instruction);
      // A movement matches only when both the UID hint and the amount agree.
      return instructionEvidence.HintUidFound && instructionEvidence.HintAmountMatch;
    }

    private void ProcessError(IEnumerable<BankMovement> receivedMovements)
    {
      // Sends the movements only if the user agrees.
      if (!AskSendMovementsToLanvaVanSupport())
        return;
      SendMailWithBankMovements(receivedMovements);
    }

    private BankMovement ProcessMovementsBalanceMismatch(
      BankMovement lastExistingBankMovement,
      BankMovement firstNewBankMovement,
      decimal expectedBalance,
      BankingAccount bankingAccount)
    {
      string str = string.Format(Resources.MessageTextMovementBalanceMismatch, lastExistingBankMovement.EntryDate.ToShortDateString(), lastExistingBankMovement.Balance.ToString("C"), firstNewBankMovement.EntryDate.ToShortDateString(), expectedBalance.ToString("C"));
      // Counts whole days since the last stored movement was created. An adjustment is offered
      // only after more than 90 days and with the access right; otherwise only the mismatch is
      // shown and null is returned.
      int days = DateTime.Today.Subtract(lastExistingBankMovement.TimeCreation).Days;
      if (days <= 90 || !PluginAuth.Access("payment/adjust_balance_banking_account"))
      {
        MessageBox.Show(str, Resources.MessageCaptionMovementMismatch, MessageBoxButtons.OK, MessageBoxIcon.Hand);
        return null;
      }
      StringBuilder stringBuilder = new StringBuilder(str);
      stringBuilder.AppendLine();
      stringBuilder.AppendLine();
      // For example, a PreBalance of 1,300 against a stored balance of 1,200 gives a difference of
      // 100, and the adjusting movement's balance becomes 1,300.
      decimal difference = firstNewBankMovement.PreBalance - lastExistingBankMovement.Balance;
      string txt = string.Format(Resources.QuestionTextAdjustBalance, days, difference, firstNewBankMovement.Currency);
      stringBuilder.Append(txt);
      // The default button is No, so only an explicit Yes saves the adjustment.
      if (MessageBoxEx.Show(stringBuilder.ToString(), Resources.MessageCaptionMovementMismatch, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
        return null;
      BankMovement bankMovement = UtilSubsembly.CreateAdjustingBankMovement(bankingAccount, difference, firstNewBankMovement.Currency, firstNewBankMovement.EntryDate, days);
      bankMovement.Balance = lastExistingBankMovement.Balance + difference;
      // This save runs after the caller's scope was disposed, so it does not depend on that scope.
      PluginModelFacade.Save(bankMovement);
      return bankMovement;
    }

    private void SendMailWithBankMovements(IEnumerable<BankMovement> bankMovements)
    {
      Attachment attachment = new Attachment(GetJsonDataStream(bankMovements), "Bankbewegungen", "application/octet-stream");
      attachment.ContentDisposition.CreationDate = DateTime.Now;
      // This file name is what recipients see for the attachment, since it replaces the name given
      // to the Attachment constructor.
      attachment.ContentDisposition.FileName = "Bankbewegungen.json.txt";
      PluginReportException.Report("Bankbewegungen serialisiert", attachment, true);
    }

    private static void ShowMessageMovementBalanceDiscontinuity() => MessageBox.Show(Resources.MessageTextMovmentsBalanceDiscontinuity, Resources.MessageCaptionMovementMismatch, MessageBoxButtons.OK, MessageBoxIcon.Hand);

    private static void ShowMessageMovementDateMismatch(
      BankMovement lastExisting,
      BankMovement firstMissing)
    {
      MessageBox.Show(string.Format(Resources.MessageTextMovementDateMismatch, lastExisting.EntryDate.ToShortDateString(), lastExisting.Balance.ToString("C"), firstMissing.EntryDate.ToShortDateString()), Resources.MessageCaptionMovementMismatch, MessageBoxButtons.OK, MessageBoxIcon.Hand);
    }

    private static void ShowMessageUpdatedMovements(
      ICollection<BankMovement> missing,
      InstructionOrder[] lostTransmissions)
    {
      // Shows the count and the last balance of the imported movements, or the no-import text, and
      // appends how many instructions were recognised as executed.
      string text = missing.Any() ? string.Format(Resources.MessageTextMovementsImportedAny, missing.Count, missing.Last().Balance.ToString("C")) : Resources.MessageTextMovementsImportedNone;
      if (lostTransmissions.Any())
        text = text + Environment.NewLine + string.Format(Resources.MessageTextPreviouslyInstructionRecognisedAsExecuted, lostTransmissions.Length);
      MessageBox.Show(text, Resources.MessageCaptionMovementsImported, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
    }

    /// <summary>
    /// Returns the first registered plugin whose BankingType equals the requested one, or null if
    /// there is none.
    /// </summary>
    private TPlugin TryGetPlugin<TPlugin>(BankingType dataExchangeMethod) where TPlugin : class, IPluginBankDataExchangeMethod => Kernel.GetPlugins<TPlugin>().FirstOrDefault(p => p.BankingType == dataExchangeMethod);
  }
}
