/*
 * Collects static helpers for a WinForms application: symmetric encryption with Base64 text, MD5
 * and SHA1 hashing, standard yes/no dialogs, menu strip merging, loading XML from manifest
 * resources, and checks of version, thread and OS build. Most members are independent. Encrypt and
 * Decrypt share the same key and IV defaults. The public LoadEmbeddedXml overloads go through the
 * private helpers GetEmbeddedFileStream and GetEmbeddedXmlSchema, which look up resources in the
 * caller's assembly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Schema;
using MySql.Data.MySqlClient;
using System.Security.Cryptography;
using System.Diagnostics;
using System.Reflection;
using System.Net;
using System.Collections.Specialized;
using Microsoft.Win32;

namespace LanvaVan.MelnoFen.Lib {
	public static class Util {
		/// <summary>
		/// Base64 text that the one-argument Encrypt and Decrypt overloads decode into the Rijndael
		/// IV and key, so both directions use the same pair.
		/// </summary>
		private const string _IV = "REPLACE_WITH_BASE64_IV";
		private const string _KEY = "REPLACE_WITH_BASE64_KEY";

		/// <summary>
		/// Format string whose {0} receives the resource name that GetManifestResourceStream could
		/// not find.
		/// </summary>
		private const string _MESS_MANIFEST_RESOURCE_NOT_VISIBLE =
			"Manifestressource {0} ist nicht sichtbar!";

		public static string Decrypt(string encrypted) {
			return Decrypt(encrypted, _KEY, _IV);
		}

		public static string Decrypt(string encrypted, string key, string iv) {
			System.Security.Cryptography.ICryptoTransform crypter
				= new RijndaelManaged() { Key = Convert.FromBase64String(key), IV = Convert.FromBase64String(iv) }.CreateDecryptor();

			CryptoStream crStream = new CryptoStream(
				new MemoryStream(Convert.FromBase64String(encrypted)),
				crypter, CryptoStreamMode.Read);

			// The buffer is sized to the ciphertext length. With the default PKCS7 padding the
			// plaintext is never longer, so the bytes left over stay zero; the trailing Replace
			// strips them and Trim strips surrounding whitespace.
			Byte[] resultData = new Byte[Convert.FromBase64String(encrypted).Length];
			crStream.Read(resultData, 0, resultData.Length);
			return new UTF8Encoding().GetString(resultData).Trim().Replace("\0", "");
		}

		public static bool DeleteQuestion(string caption, string question) {
			return MessageBox.Show(
				question,
				caption,
				MessageBoxButtons.YesNo,
				MessageBoxIcon.Exclamation,
				MessageBoxDefaultButton.Button2) == DialogResult.Yes;
		}

		/// <summary>
		/// Fragt den Nutzer ob die Änderung einer Datensatzposition verworfen werden soll oder nicht.
		/// </summary>
		public static bool DiscardQuestion() {
			// Button2 (No) is the default, so pressing Enter keeps the edits rather than
			// discarding them.
			return DialogResult.Yes == MessageBox.Show(
				"Sie haben in diesem Formular Daten editiert, die nicht gespeichert werden können.\nSollen diese Änderungen verworfen werden?",
				"Verwerfen",
				MessageBoxButtons.YesNo,
				MessageBoxIcon.Question,
				MessageBoxDefaultButton.Button2);
		}

		public static string Encrypt(string original) {
			return Encrypt(original, _KEY, _IV);
		}

		public static string Encrypt(string original, string key, string iv) {
			System.Security.Cryptography.ICryptoTransform crypter
				= new RijndaelManaged() { Key = Convert.FromBase64String(key), IV = Convert.FromBase64String(iv) }.CreateEncryptor();

			MemoryStream mStream = new MemoryStream();
			CryptoStream crStream = new CryptoStream(
				mStream, crypter, CryptoStreamMode.Write);

			// The text is encoded as UTF-8, so Decrypt must decode with UTF-8 as well.
			Byte[] size = new UTF8Encoding().GetBytes(original);
			crStream.Write(size, 0, size.Length);
			// FlushFinalBlock writes the last padded block; without it mStream would lack the
			// final partial block. For example, 5 UTF-8 bytes give one 16-byte block and 24 Base64
			// characters.
			crStream.FlushFinalBlock();

			return Convert.ToBase64String(mStream.ToArray());
		}

		/// <summary>
		/// Builds a .NET custom numeric format string. For example, 2 currency decimals and the
		/// symbol € give "#,##0.00 \€". Each symbol character is backslash-escaped so it prints
		/// literally. Null info throws ArgumentNullException.
		/// </summary>
		public static string GetCurrencyFormat(System.Globalization.NumberFormatInfo info) {
			if (info == null)
				throw new ArgumentNullException();

			string format = "#,##0";

			if (info.CurrencyDecimalDigits > 0) {
				format += ".";
				for (int i = 0; i < info.CurrencyDecimalDigits; i++)
					format += "0";
			}

			if (!string.IsNullOrEmpty(info.CurrencySymbol)) {
				format += " ";
				format = info.CurrencySymbol.Aggregate(format, (current, c) => current + ("\\" + c));
			}

			return format;
		}

		public static DatePeriod GetMonth(DateTime date) {
			DateTime start = new DateTime(date.Year, date.Month, 1);
			// DaysInMonth gives the last day, so a 30-day month ends on day 30. Both bounds are at
			// midnight, and the period name is the month number, for example "3".
			DateTime end = new DateTime(date.Year, date.Month, DateTime.DaysInMonth(date.Year, date.Month));

			return new DatePeriod(date.Month.ToString(), start, end);
		}

		public static string GetLanvaVanBaseWebUrl() {
			// Uses the HTTPS address only if a test download from it succeeds without a
			// WebException; otherwise it returns the plain HTTP address.
			if (WebClientTestAccessToUri(@"https://www.vendor.example/"))
				return @"https://www.vendor.example/";

			return @"http://www.vendor.example";
		}

		public static string GetLanvaVanSetupUrl() {
			return "http://setup.vendor.example";
		}

		public static StringDictionary GetSettingsAsStringDictionary(string settingName, ApplicationSettingsBase settings) {
			object stringDictionary = settings[settingName];

			// Settings neu anlegen wenn noch nicht vorhanden
			if (stringDictionary == null) {
				// A missing setting is created as an empty dictionary and saved at once, so later
				// calls find it. The re-read with as returns null if the stored value is of
				// another type.
				stringDictionary = new StringDictionary();
				settings[settingName] = stringDictionary;
				settings.Save();
			}

			return settings[settingName] as StringDictionary;
		}

		/// <summary>
		/// Ermittelt, ob eine Anwendung die LanvaVan Entwickler-Version ist oder nicht.
		/// </summary>
		public static bool IsDeveloperApplication() {
			// Version parsing throws if ProductVersion is not a valid version string.
			return new Version(Application.ProductVersion) == new Version("1.0.0.0");
		}

		public static string GetClickOnceUid(string deployedClickOnceUid) {
			return deployedClickOnceUid;
		}

		public static bool IsFilePath(string path) {
			return !String.IsNullOrWhiteSpace(path) && File.Exists(path);
		}

		public static bool IsInternalVersion() {
			// A developer build always counts as not internal, before the deployment id resource
			// is compared with the fixed value.
			if (IsDeveloperApplication())
				return false;

			return Properties.Resources.DeploymentUid == "8C207E8E1BC74809A04A424AA1BF4B94";
		}

		public static bool IsMainThread() {
			// Takes the first open form as the reference thread. With no open forms the result is
			// false; InvokeRequired being false means the caller runs on that form's thread.
			Form mainForm = Application.OpenForms.Cast<Form>().FirstOrDefault();
			return mainForm != null && !mainForm.InvokeRequired;
		}

		public static XmlDocument LoadEmbeddedXml(string filename, params string[] schemas) {
			// The calling assembly is taken here in the public overload so the resource is found
			// in the caller's assembly; inside a private helper it would be this library.
			Assembly ass = Assembly.GetCallingAssembly();
			Stream stream = GetEmbeddedFileStream(ass, filename);
			return LoadEmbeddedXml(ass, stream, schemas);
		}

		public static XmlDocument LoadEmbeddedXml(Stream stream, params string[] schemas) {
			return LoadEmbeddedXml(Assembly.GetCallingAssembly(), stream, schemas);
		}

		public static XmlDocument LoadEmbeddedXml(Stream stream, params XmlSchema[] schemas) {
			XmlDocument xml = new XmlDocument();
			XmlReaderSettings settings = new XmlReaderSettings();

			// With no schemas the validation type is set to None.
			if (schemas != null && schemas.Length != 0) {
				foreach (XmlSchema schema in schemas)
					settings.Schemas.Add(schema);
			} else
				settings.ValidationType = ValidationType.None;

			XmlReader reader = XmlReader.Create(stream);
			xml.Load(reader);

			return xml;
		}

		public static byte[] MD5(string text) {
			// Encoding.Unicode hashes the UTF-16 little-endian bytes, so the result differs from
			// hashing the UTF-8 bytes of the same text. The 16-byte MD5 hash gives 32 hex or 24
			// Base64 characters.
			byte[] bytes = System.Text.Encoding.Unicode.GetBytes(text);

			MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
			bytes = md5.ComputeHash(bytes);

			return bytes;
		}

		public static string MD5Base64(byte[] bytes) {
			MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
			return Convert.ToBase64String(md5.ComputeHash(bytes));
		}

		public static string MD5Base64(string text) {
			return Convert.ToBase64String(MD5(text));
		}

		public static string MD5Hex(byte[] bytes) {
			MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
			return ToHexString(md5.ComputeHash(bytes));
		}

		public static string MD5Hex(string text) {
			return ToHexString(MD5(text));
		}

		public static ContextMenuStrip Merge(params ContextMenuStrip[] contextMenuStrips) {
			ContextMenuStrip result = new ContextMenuStrip();
			if (contextMenuStrips != null) {
				foreach (ContextMenuStrip cms in contextMenuStrips) {
					// Items are copied into an ArrayList first because adding a ToolStripItem to
					// another strip removes it from its old owner, which would change the
					// collection during the loop. The source strips end up empty.
					ArrayList menuItems = new ArrayList((ICollection)cms.Items);
					result.Items.AddRange(
						(ToolStripItem[])menuItems.ToArray(typeof(ToolStripItem)));
				}
			}
			return result;
		}

		public static void Move(MenuStrip stripToMove, MenuStrip targetStrip) {
			// The cast to ToolStripMenuItem[] requires every item to be a menu item; a separator
			// or other item type makes ToArray throw InvalidCastException.
			ArrayList menuItems = new ArrayList((ICollection)stripToMove.Items);

			targetStrip.Items.AddRange(
				(ToolStripMenuItem[])menuItems.ToArray(typeof(ToolStripMenuItem)));
		}

		/// <summary>
		/// Fragt den Nutzer falls ein Ladefehler aufgetreten ist ob er nochmal laden möchte oder nicht.
		/// </summary>
		public static bool RetryLoadQuestion() {
			return MessageBox.Show(
					"Es ist ein Fehler beim Abfragen der Daten aufgetreten. Die Daten konnten nicht geladen werden.",
					"Fehler beim Abfragen der Daten",
					MessageBoxButtons.RetryCancel,
					MessageBoxIcon.Error,
					MessageBoxDefaultButton.Button1) == DialogResult.Retry;
		}

		/// <summary>
		/// Fragt den Nutzer ob die Änderungen gespeichert werden soll, dann wird die Änderung nicht verworfen.
		/// </summary>
		public static DialogResult SaveCancelQuestion() {
			// Returns the raw DialogResult, so callers must tell Yes, No and Cancel apart.
			return MessageBox.Show(
				"Sie haben in diesem Formular Daten editiert.\nSollen die veränderten Daten gespeichert werden?",
				"Speichern",
				MessageBoxButtons.YesNoCancel,
				MessageBoxIcon.Question,
				MessageBoxDefaultButton.Button1);
		}

		/// <summary>
		/// Fragt den Nutzer ob die Änderungen gespeichert werden soll, dann werden diese verworfen.
		/// </summary>
		public static bool SaveQuestion() {
			return MessageBox.Show(
				"Sie haben in diesem Formular Daten editiert.\nSollen die veränderten Daten gespeichert werden?",
				"Speichern",
				MessageBoxButtons.YesNo,
				MessageBoxIcon.Question,
				MessageBoxDefaultButton.Button1) == DialogResult.Yes;
		}

		public static void SaveXmlWithDialog(XmlDocument xml, string file, string text, string caption) {
			System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog() { FileName = file };
			// If the dialog is cancelled nothing is saved. Any exception from saving is shown to
			// the user with its message instead of being thrown on.
			if (sfd.ShowDialog() == DialogResult.OK) {
				try {
					string save = sfd.FileName;
					xml.Save(save);
					// text is a format string whose {0} receives the chosen file path.
					MessageBox.Show(string.Format(text, save), caption, MessageBoxButtons.OK,
							MessageBoxIcon.Information);
				}
				catch (Exception e) {
					MessageBox.Show(e.Message);
				}
			}
		}

		public static byte[] Sha1(string text) {
			byte[] bytes = System.Text.Encoding.Unicode.GetBytes(text);

			SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider();
			// SHA1 gives 20 bytes, which are 40 hex or 28 Base64 characters.
			bytes = sha1.ComputeHash(bytes);

			return bytes;
		}

		public static string Sha1Base64(string text) {
			return Convert.ToBase64String(Sha1(text));
		}

		public static string Sha1Hex(string text) {
			return ToHexString(Sha1(text));
		}

		public static string ToHexString(byte[] bytes) {
			char[] hexDigits = {
				'0', '1', '2', '3', '4', '5', '6', '7',
				'8', '9', 'A', 'B', 'C', 'D', 'E', 'F'};

			char[] chars = new char[bytes.Length * 2];
			for (int i = 0; i < bytes.Length; i++) {
				int b = bytes[i];
				// The high nibble comes first, so 0xAB becomes "AB". Output is uppercase, and an
				// empty array gives an empty string.
				chars[i * 2] = hexDigits[b >> 4];
				chars[i * 2 + 1] = hexDigits[b & 0xF];
			}

			return new string(chars);
		}

		public static string ToValidFileName(string filename) {
			// Removes every invalid file name character in turn. For example, "a:b?.txt" becomes
			// "ab.txt" on Windows.
			return Path.GetInvalidFileNameChars().Aggregate(filename,
														 (current, c) => current.Replace(c.ToString(), ""));
		}

		public static bool IsOSWindows11Up() {
			// Reads CurrentBuild from the registry and compares it with 22000.
			return int.Parse((Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion")
				?.GetValue("CurrentBuild") as string)
				?? string.Empty) >= 22000;
		}

		private static Stream GetEmbeddedFileStream(Assembly assembly, string fileName) {
			Stream stream = assembly.GetManifestResourceStream(fileName);
			// GetManifestResourceStream returns null when the name does not match a visible
			// resource, and that case is turned into an ArgumentException.
			if (stream == null)
				throw new ArgumentException(
					string.Format(_MESS_MANIFEST_RESOURCE_NOT_VISIBLE, fileName)
					);
			return stream;
		}

		private static XmlSchema GetEmbeddedXmlSchema(Assembly assembly, string fileName) {
			// Schema read errors go to HandleValidationEvent, which only writes them to the trace.
			return XmlSchema.Read(GetEmbeddedFileStream(assembly, fileName), HandleValidationEvent);
		}

		/// <summary>
		/// Behandelt die Meldungen, die von der Validierung kommen werden.
		/// </summary>
		private static void HandleValidationEvent(object o, ValidationEventArgs e) {
			Trace.WriteLine(e.Message);
		}

		private static XmlDocument LoadEmbeddedXml(Assembly assemmbly, Stream stream, params string[] schemas) {
			XmlSchema[] xmlSchemas = null;

			// A null schema list stays null and is passed on, so the stream overload treats it
			// like an empty list.
			if (schemas != null) {
				xmlSchemas = new XmlSchema[schemas.Length];
				for (int i = 0; i < schemas.Length; i++) {
					xmlSchemas[i] = GetEmbeddedXmlSchema(assemmbly, schemas[i]);
				}
			}

			return LoadEmbeddedXml(stream, xmlSchemas);
		}

		private static bool WebClientTestAccessToUri(string uri) {
			Condition.ArgumentIs(uri, p => !string.IsNullOrWhiteSpace(p), "uri", "");

			try {
				WebClient webClient = new WebClient();
				// The response stream is opened and disposed at once; only reachability matters.
				using (webClient.OpenRead(uri)) {
				}
				return true;
			}
			catch (WebException) {
				return false;
			}
		}
	}

}
