/*
 * Guesses a statement file's format from its first 200 characters. A header starting with ":20:"
 * or starting with "{" and containing ":20:" counts as MT940; an XML header mentioning "camt.053"
 * counts as CAMT.053. Anything else, or any error opening or reading the file, yields Unknown. The
 * format argument is not read.
 */
using LanvaVan.Payment.Lib;
using System.Diagnostics;
using System.IO;

namespace LanvaVan.Payment.Lib
{
    public static class FormatBankAccountStatementExtension
    {
        public static FormatBankAccountStatement TryDetectImportFormat(this FormatBankAccountStatement format, string fileName)
        {
            FormatBankAccountStatement result = FormatBankAccountStatement.Unknown;

            StreamReader sr = null;
            try
            {
                sr = new StreamReader(File.OpenRead(fileName));
                char[] buffer = new char[200];
                // A single Read may return fewer than 200 characters. The unfilled slots stay
                // '\0', which does not disturb StartsWith or Contains.
                sr.Read(buffer, 0, buffer.Length);
                string header = new string(buffer);
                if (header.StartsWith(":20:") || (header.StartsWith("{") && header.Contains(":20:")))
                    result = FormatBankAccountStatement.Mt940;
                else if (header.StartsWith("<?xml") && header.Contains("camt.053"))
                    result = FormatBankAccountStatement.Camt053;
            }
            catch (System.Exception exc)
            {
                // Errors are only traced, so callers see Unknown rather than an exception.
                Trace.WriteLine(exc);
            }
            finally
            {
                // Closing the reader also closes the FileStream it wraps.
                if (sr != null)
                    sr.Close();
            }

            return result;
        }
    }
}
