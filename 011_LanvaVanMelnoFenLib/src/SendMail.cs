/*
 * Sends error reports and other messages by email to the address configured in the settings. Each
 * report adds the deployment location, version, time, database and login to the text. Sending is
 * asynchronous: SendMessage hands a NotificationInformation to SendAsync and returns, and the
 * SendCompleted handler later reads it to decide which message box to show. Path, Version and
 * ToString catch their own exceptions and put the error text into the report, so building a report
 * does not fail on missing deployment or connection data.
 */
using System;
using System.ComponentModel;
using System.Deployment.Application;
using System.Net;
using System.Net.Mail;
using System.Windows.Forms;

using LanvaVan.MelnoFen.Lib.Properties;
using Settings = LanvaVan.MelnoFen.Lib.Properties.Settings;

namespace LanvaVan.MelnoFen.Lib
    {
    #region Usings

    #endregion

    public static class SendMail
        {
        #region Void: ReportError(Exception, User, DatabaseConnectionInfo, bool, bool), ReportMessage(string, User, DatabaseConnectionInfo, Attachment, bool), SendMessage(string, string, Attachment, bool)

        /// <summary>
        /// Builds the report from the resource template, then appends details for each nested
        /// exception level before sending. The crash flag only chooses the subject line.
        /// </summary>
        public static void ReportError(Exception ex, User currentUser, DatabaseConnectionInfo connectionInfo, bool crash, bool notification)
            {
            // ReSharper disable once ExceptionNotDocumented
            // ReSharper disable once ExceptionNotDocumentedOptional
            string database = ToString(connectionInfo);
            string login = currentUser != null ? currentUser.Login : string.Empty;
            string message = string.Format(Resources.ErrorEMailMessageException, Path(), Version(), DateTime.Now, database, login, ex.Message, ex.GetType().Name, ex.StackTrace);
            // Runs once per inner level. With ex → A → B, GetCompleteInnerExceptionInformations is
            // called for ex and then for A; B has no inner exception, so the loop ends.
            while (ex?.InnerException != null)
                {
                message += ExceptionExtension.GetCompleteInnerExceptionInformations(ex);
                ex = ex.InnerException;
                }

            SendMessage(crash ? Resources.ErrorEMailSubjectCrash : Resources.ErrorEMailSubjectError, message, null, notification);
            }

        /// <summary>
        /// Sends free text with the same header data as an error report, always under the error
        /// subject and optionally with an attachment.
        /// </summary>
        public static void ReportMessage(string message, User currentUser, DatabaseConnectionInfo connectionInfo, Attachment attachment = null, bool notification = false)
            {
            // ReSharper disable once ExceptionNotDocumented
            SendMessage(Resources.ErrorEMailSubjectError, string.Format(Resources.ErrorEMailMessage, Path(), Version(), DateTime.Now, ToString(connectionInfo), currentUser != null ? currentUser.Login : string.Empty, message), attachment, notification);
            }

        /// <summary>
        /// Builds the mail from the configured sender and recipient and sends it over SSL with the
        /// configured host, port, login and timeout. The call returns before delivery, and the
        /// outcome is handled in SmtpClient_SendCompleted.
        /// </summary>
        public static void SendMessage(string subject, string message, Attachment attachment = null, bool notification = false)
            {
            // ReSharper disable once ExceptionNotDocumented
            MailMessage mail = new MailMessage(Settings.Default.ErrorEMailFrom, Settings.Default.ErrorEMailTo, subject, message);

            if (attachment.IsNotNull())
                {
                mail.Attachments.Add(attachment);
                }

            // ReSharper disable once ExceptionNotDocumented
            SmtpClient smtServer = new SmtpClient(Settings.Default.ErrorEMailHost, Settings.Default.ErrorEMailPort)
                                   {
                                   Credentials = new NetworkCredential(Settings.Default.ErrorEMailUser, Settings.Default.ErrorEMailUserPassword),
                                   EnableSsl = true,
                                   Timeout = Settings.Default.ErrorEMailTimeout
                                   };

            smtServer.SendCompleted += SmtpClient_SendCompleted;
            // The recipients text and the notification flag travel as UserState so the completion
            // handler can report them.
            smtServer.SendAsync(mail, new NotificationInformation(mail.To.ToString(), notification));
            }

        #endregion

        #region [Private] {Methods}

        /// <summary>
        /// Returns the update location when the application runs as a ClickOnce network deployment
        /// and has one, otherwise the product name. Any failure yields a German text with the
        /// exception message.
        /// </summary>
        private static string Path()
            {
            // ReSharper disable once ExceptionNotDocumented
            try
                {
                if (ApplicationDeployment.IsNetworkDeployed)
                    {
                    if (ApplicationDeployment.CurrentDeployment.UpdateLocation != null)
                        {
                        return ApplicationDeployment.CurrentDeployment.UpdateLocation.ToString();
                        }
                    }

                return Application.ProductName;
                }
            catch (Exception e)
                {
                // ReSharper disable once ExceptionNotDocumentedOptional
                return "Pfad konnte nicht ermittelt werden - " + e.Message;
                }
            }

        /// <summary>
        /// A cancelled send always shows an error message. Otherwise, a confirmation naming the
        /// recipients appears only when notification was requested.
        /// </summary>
        private static void SmtpClient_SendCompleted(object sender, AsyncCompletedEventArgs e)
            {
            NotificationInformation notificationInformation = (NotificationInformation)e.UserState;

            if (e.Cancelled)
                {
                MessageBox.Show(Resources.MessageTextErrorEMailSent, Resources.MessageCaptionEMailSent);
                return;
                }

            if (notificationInformation.Noitification)
                {
                // ReSharper disable once ExceptionNotDocumented
                MessageBox.Show(string.Format(Resources.MessageTextEMailSent, notificationInformation.Recipients), Resources.MessageCaptionEMailSent);
                }
            }

        /// <summary>
        /// Formats the connection as database@host:port, or database@host when no port is set; for
        /// example, 'shop', 'srv' and 3307 give 'shop@srv:3307'. Null info gives an empty string.
        /// </summary>
        private static string ToString(DatabaseConnectionInfo info)
            {
            // ReSharper disable once ExceptionNotDocumented
            try
                {
                if (info == null)
                    {
                    return string.Empty;
                    }

                return info.Port != null ? $"{info.DataBase}@{info.Host}:{info.Port}" : $"{info.DataBase}@{info.Host}";
                }
            catch (Exception e)
                {
                // ReSharper disable once ExceptionNotDocumentedOptional
                return "Datenbank konnte nicht ermittelt werden - " + e.Message;
                }
            }

        /// <summary>
        /// Returns the ClickOnce deployment version when available, otherwise the product version.
        /// Failures become a German text with the exception message.
        /// </summary>
        private static string Version()
            {
            // ReSharper disable once ExceptionNotDocumented
            try
                {
                if (ApplicationDeployment.IsNetworkDeployed)
                    {
                    if (ApplicationDeployment.CurrentDeployment.CurrentVersion != null)
                        {
                        return ApplicationDeployment.CurrentDeployment.CurrentVersion.ToString();
                        }
                    }

                return Application.ProductVersion;
                }
            catch (Exception e)
                {
                // ReSharper disable once ExceptionNotDocumentedOptional
                return "Version konnte nicht ermittelt werden - " + e.Message;
                }
            }

        #endregion
        }

    // ReSharper disable once InconsistentNaming
    internal class NotificationInformation
        {
        /// <summary>
        /// Pairs the recipients text shown in the confirmation with the flag that decides whether
        /// that confirmation is shown.
        /// </summary>
        public NotificationInformation(string recipients, bool noitification)
            {
            Recipients = recipients;
            Noitification = noitification;
            }

        public bool Noitification { get; }

        public string Recipients { get; }
        }
    }
