/*
 * Plugin contract for reporting exceptions, or a message with a mail Attachment; AskThenReport
 * overloads accept message-box text, caption and a notification flag, while both Report overloads
 * taking an Exception are marked Obsolete.
 */
using System;
using System.Net.Mail;
using MelnoFen.Kernel.Interfaces;

namespace LanvaVan.MelnoFen.Lib
{
    public interface IPluginReportException : IPlugin
    {
        [Obsolete]
        void Report(Exception exception);

        void AskThenReport(Exception exception);

        /// <summary>
        /// When omitted, the caption is null and notification is true.
        /// </summary>
        void AskThenReport(Exception exception, string messageBoxTextBeginning, string messageBoxCaption = null, bool notification = true);

        [Obsolete]
        void Report(Exception exception, FormStandard form);

        void AskThenReport(System.Exception exception, FormStandard form);

        void Report(string message, Attachment attachment, bool notification = true);
    }
}
