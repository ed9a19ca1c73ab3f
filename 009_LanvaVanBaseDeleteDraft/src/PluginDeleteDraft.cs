/*
 * Adds a context-menu delete action for accounting circles, which is enabled only when every
 * selected circle is a draft. Running it asks for confirmation with singular or plural wording,
 * then deletes the circles through the transaction data sink. If exactly one circle was deleted
 * and it passes booking validation, the user is offered to reopen it as a new draft in the book.
 * To reopen it, any pending draft is cleared and draft mode is set before the book is called with
 * the recreated circle.
 */
using MelnoFen.Kernel.Attributes;
using MelnoFen.Kernel.Classes;
using LanvaVan.Base.Lib;
using LanvaVan.Book.Lib;
using LanvaVan.MelnoFen.Lib;
using LanvaVan.MelnoFen.Lib.Attributes;
using LanvaVan.Base.DeleteDraft.Properties;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace LanvaVan.Base.DeleteDraft
{
    /// <summary>
    /// The string values name members of this class, such as the methods below and the Delete image
    /// property, so renaming a member means updating the matching string here.
    /// </summary>
    [ContextFunction(
        type: typeof(AccountingCircle),
        Resources = typeof(Resources),
        Caption = "GetCaptionDelete",
        Execute = "ExecuteDelete",
        CanExecute = "CanExecuteDelete",
        Category = ContextFunctionCategory.Edit,
        Image = "Delete",
        Shortcut = Keys.Delete,
        Rank = "base-45_draft_20_delete")]
    public class PluginDeleteDraft : Plugin
    {
        public Image Delete { get { return LanvaVan.MelnoFen.Lib.Properties.Resources.Delete; } }
        [Requirement]
        public IPluginAuth PluginAuth { get; set; }

        [Requirement]
        public IPluginBook PluginBook { get; set; }

        [Requirement]
        public IPluginTransactionDataSinkDynamicData PluginTransactionDataSinkDynamicData { get; set; }

        public bool CanExecuteDelete(IEnumerable<AccountingCircle> accountingCircles)
        {
            Condition.ArgumentIsNotNull(accountingCircles, "accountingCircles");

            // All returns true for an empty sequence, so an empty selection also counts as
            // deletable.
            return accountingCircles.All(c => c.IsDraft());
        }

        public void ExecuteDelete(IEnumerable<AccountingCircle> accountingCircles)
        {
            Condition.ArgumentIsNotNull(accountingCircles, "accountingCircles");

            // The selection is materialized once, so the confirmation, the deletion and the
            // single-item check all see the same circles.
            var circles = accountingCircles.ToArray();
            if (ConfirmDeletion(circles))
            {
                PluginTransactionDataSinkDynamicData.Delete(circles);

                // Validation runs after the deletion, on the circle just deleted; with two or more
                // circles the recall offer is skipped entirely.
                if (circles.IsSingle() && Validate(circles.Single()))
                {
                    var draft = circles.Single();

                    if (AskRecall())
                    {
                        var o = new AccountingCircleCreationOptions(draft.UserCreation)
                        {
                            EnforceCreateDynamicOpenItem = true,
                            ExcludeExistingOpenItems = true
                        };

                        // The new circle is built from the deleted draft with its original
                        // creator, gets a dynamic open item, and leaves existing open items out.
                        draft = AccountingCircleCreator.CreateFrom(draft, o);

                        // These two calls come before Call, which receives the recreated circle
                        // wrapped in an ArrayList.
                        PluginBook.SetPendingDraftToResolve(null);
                        PluginBook.SetDraftMode();
                        PluginBook.Call(new ArrayList { draft });
                    }
                }
            }
        }

        public string GetCaptionDelete(IEnumerable<AccountingCircle> accountingCircles)
        {
            if (!accountingCircles.AreMultiple())
            {
                return Resources.CaptionDeleteSingular;
            }
            else
            {
                return Resources.CaptionDeletePlural;
            }
        }

        private bool AskRecall()
        {
            return MessageBox.Show(Resources.QuestionTextRecall, Resources.QuestionCaptionRecall, 
                MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes;
        }

        private static bool ConfirmDeletion(AccountingCircle[] accountingCircles)
        {
            return MessageBoxEx.Show(GetQuestionTextDelete(accountingCircles), 
                GetCaptionDeletion(accountingCircles), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        private static string GetCaptionDeletion(IEnumerable<AccountingCircle> accountingCircles)
        {
            if (!accountingCircles.AreMultiple())
            {
                return Resources.CaptionDeleteSingular;
            }
            else
            {
                return Resources.CaptionDeletePlural;
            }
        }

        private static string GetQuestionTextDelete(AccountingCircle[] accountingCircles)
        {
            if (!accountingCircles.AreMultiple())
            {
                return Resources.QuestionTextDeleteSingular;
            }
            else
            {
                // The count fills the plural text's placeholder, so three selected circles put 3
                // into the question.
                return string.Format(Resources.QuestionTextDeletePlural, accountingCircles.Length);
            }
        }

        private bool Validate(AccountingCircle accountingCircle)
        {
            // Unlocking is always allowed here; whether the book counts as locked comes from
            // PluginAuth's answer for the "accounting/book_locked" key.
            var validator = new AccountingCircleBookingValidator(canUnlock: true, 
                            bookLocked: PluginAuth.Access("accounting/book_locked"));

            // The single circle is wrapped in a list, and only the AllowAllToBook flag of the
            // result decides whether the recall is offered.
            return validator.Validate(new[] { accountingCircle }.ToList()).AllowAllToBook;
        }
    }
}
