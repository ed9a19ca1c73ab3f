/*
 * Base for plugin controls whose content the user can edit and save. Modified and Savable both
 * answer false while no control exists or the control is disabled, and otherwise ask the subclass
 * through IsModified and IsSavable. Saving goes through TrySave, which calls the abstract Save
 * and, on an exception, lets HandleSaveException ask whether to retry. AskSaveOrDiscard puts these
 * together: it warns, prompts and saves as needed. Subclasses raise Changed through OnChanged.
 */
using System;
using System.Collections.Generic;
using MelnoFen.Kernel.Interfaces;
using LanvaVan.MelnoFen.Lib.Properties;
using System.Windows.Forms;
using System.Linq;

namespace LanvaVan.MelnoFen.Lib
{
    public abstract class TemplatePluginControlEditable<TControl> : TemplatePluginControl<TControl>, IPluginControl<IExtensionEditable>, IExtensionEditable where TControl : Control, new()
    {
        /// <summary>
        /// Casts each base extension lazily; an extension that is not IExtensionEditable throws
        /// InvalidCastException only when the sequence is enumerated.
        /// </summary>
        public new IEnumerable<IExtensionEditable> GetExtensions()
        {
            return base.GetExtensions().Cast<IExtensionEditable>();
        }

        public bool Modified
        {
            get
            {
                if (!HasControl())
                {
                    return false;
                }
                if (!BaseControl.Enabled)
                {
                    return false;
                }
                return IsModified();
            }
        }

        public bool Savable
        {
            get
            {
                if (!HasControl())
                {
                    return false;
                }
                if (!BaseControl.Enabled)
                {
                    return false;
                }
                return IsSavable();
            }
        }

        /// <summary>
        /// Defaults to true, so a subclass that never overrides this is savable whenever its
        /// control exists and is enabled.
        /// </summary>
        protected virtual bool IsSavable()
        {
            return true;
        }

        /// <summary>
        /// Sets retry to true only when the user picks Retry; the dialog is owned by the form that
        /// holds the control.
        /// </summary>
        protected virtual void HandleSaveException(Exception ex, out bool retry)
        {
            var message = string.Format(Resources.SaveErrorText, ex.Message);
            var caption = string.Format(Resources.SaveErrorCaption, Caption);
            retry = MessageBox.Show(BaseControl.FindForm(), message, caption, MessageBoxButtons.RetryCancel, MessageBoxIcon.Error) == DialogResult.Retry;
        }

        protected abstract bool IsModified();

        protected void OnChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Calls IsModified directly, so unlike Modified it skips the enabled check. Savable still
        /// checks it, so a disabled but modified control gets the not-savable warning instead of
        /// the save prompt.
        /// </summary>
        protected virtual void AskSaveOrDiscard(string messagePart)
        {
            if (IsModified() && !Savable)
            {
                MessageBox.Show(string.Format(Properties.Resources.MessageTextChangesNotSavable, messagePart), Properties.Resources.CaptionTextChangesNotSavable, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else if (IsModified() && AskSave(messagePart))
            {
                TrySave();
            }
        }

        private bool AskSave(string messagePart)
        {
            return MessageBox.Show(string.Format(Properties.Resources.QuestionTextSaveChanges, messagePart), Properties.Resources.CaptionTextSaveChanges, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes;
        }

        public abstract void Reset();

        public event EventHandler Changed;

        /// <summary>
        /// retry is assigned only in the catch block, and a successful Save returns true before the
        /// loop condition is reached. With one failure followed by Retry and then a success, Save
        /// runs twice and the result is true. Cancel ends the loop with false.
        /// </summary>
        public bool TrySave()
        {
            bool retry;

            do
            {
                try
                {
                    Save();
                }
                catch (Exception exception)
                {
                    HandleSaveException(exception, out retry);
                    // Jumps to the while condition, which reads the retry value that
                    // HandleSaveException has just set.
                    continue;
                }

                return true;

            } while (retry);

            return false;
        }

        protected abstract void Save();
    }
}
