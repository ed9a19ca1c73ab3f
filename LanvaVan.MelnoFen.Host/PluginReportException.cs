/*
 * Reports exceptions and messages, either in a message box or by mail through SendMail with the
 * current user and the active database connection. Sending happens only when the settings name a
 * mail host. The AskThenReport overloads show the error and send it only after the user answers
 * Yes. The obsolete Report sends first and then always shows the box. Report with an attachment
 * either sends or shows the message, never both. The overloads that take a form first write the
 * exception message into the form's status.
 */
using System;
using System.Net.Mail;
using System.Windows.Forms;
using LanvaVan.MelnoFen.Lib;
using MelnoFen.Kernel.Attributes;
using MelnoFen.Kernel.Classes;

namespace LanvaVan.MelnoFen.Host
{
    /// <summary>
    /// Zeigt Fehler an und sendet sie mit <see cref="SendMail"/>, wenn die Einstellungen einen
    /// Mailserver nennen; ohne ihn wird nur angezeigt.
    /// </summary>
    public class PluginReportException : Plugin, IPluginReportException
    {
        private const string _CAPTION = "Fehler";

        [Requirement]
        public IPluginAuth PluginAuth { get; set; }

        [Requirement]
        public IPluginDbConnection PluginDbConnection { get; set; }

        /// <summary>
        /// A null, empty or whitespace-only host disables every mail path in this class.
        /// </summary>
        private static bool CanSend => !string.IsNullOrWhiteSpace(Lib.Properties.Settings.Default.ErrorEMailHost);

        public void AskThenReport(Exception exception)
        {
            AskThenReport(exception, "Es ist ein Fehler aufgetreten:");
        }

        public void AskThenReport(Exception exception, string messageBoxTextBeginning, string messageBoxCaption = null, bool notification = true)
        {
            var text = messageBoxTextBeginning + Environment.NewLine + exception.Message;
            // Without a mail host there is only an OK box. With one, the same text is extended by
            // a question and shown with Yes and No. Any answer other than Yes sends nothing.
            if (!CanSend)
            {
                MessageBoxEx.Show(text, messageBoxCaption ?? _CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else if (MessageBoxEx.Show(text + Environment.NewLine + Environment.NewLine + "Soll der Fehler gemeldet werden?", messageBoxCaption ?? _CAPTION, MessageBoxButtons.YesNo, MessageBoxIcon.Error) == DialogResult.Yes)
            {
                // The caller's notification flag is passed through to SendMail.
                SendMail.ReportError(exception, PluginAuth.Current, PluginDbConnection.Active, false, notification);
            }
        }

        public void AskThenReport(Exception exception, FormStandard form)
        {
            form.Status = exception.Message;
            AskThenReport(exception);
        }

        [Obsolete]
        public void Report(Exception exception)
        {
            if (CanSend)
            {
                // The mail goes out without asking. The box below is shown whether or not anything
                // was sent.
                SendMail.ReportError(exception, PluginAuth.Current, PluginDbConnection.Active, false, false);
            }
            MessageBoxEx.Show(exception.Message, _CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        [Obsolete]
        public void Report(Exception exception, FormStandard form)
        {
            form.Status = exception.Message;
            Report(exception);
        }

        public void Report(string message, Attachment attachment, bool notification = true)
        {
            if (CanSend)
            {
                SendMail.ReportMessage(message, PluginAuth.Current, PluginDbConnection.Active, attachment, notification);
            }
            else
            {
                // The box is shown only when no mail host is set, so with a host the message is
                // never displayed.
                MessageBoxEx.Show(message, _CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
    }
}
