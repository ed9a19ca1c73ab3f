/*
 * Builds MySQL connections for the application's database and checks whether the current login
 * holds the privileges that backup, restore and migration need. It also prepares a migration
 * insert command and fills in migration scripts. The privileged entry points clone the connection
 * info, connect without a database, and read the user's global and schema privileges through
 * GetPrivileges. When privileges are missing, they show a message and an administrator dialog,
 * then retry with the entered login until the check passes or the dialog is cancelled. The same
 * file holds a Win32 scroll helper for controls, a package runner with progress and abort
 * callbacks, and a simple password strength test.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using MySql.Data.MySqlClient;
using LanvaVan.MelnoFen.DatabaseCreationAndMigration;
using LanvaVan.MelnoFen.Lib.Properties;

namespace LanvaVan.MelnoFen.Lib
    {
    #region Usings

    #endregion

    /// <summary>
    ///   Hilfsklasse zur Kommunikation mit einer MySql-Datenbank
    /// </summary>
    public static class MySqlUtil
        {
        #region Constants and Fields

        /// <summary>
        /// Inserts one migration row. The ?-prefixed placeholders are bound by
        /// CreateInsertMigrationEntryCommand through the parameter name constants below, and `date`
        /// is quoted with backticks so MySQL reads it as a column name.
        /// </summary>
        private const string
            _SQL_INSERT_MIGRATION = @"INSERT INTO migration (solution, `date`, number, intermediate_can_accept) VALUES (?solution, ?date, ?number, ?intermediate_can_accept);";

        /// <summary>
        /// Names of the placeholders in the SQL texts of this class, passed to AddWithValue without
        /// the ? prefix.
        /// </summary>
        private const string _SQL_PARAMETER_DATABASE = "database";
        private const string _SQL_PARAMETER_DATE = "date";
        private const string _SQL_PARAMETER_NUMBER = "number";
        private const string _SQL_PARAMETER_SOLUTION = "solution";
        private const string _SQL_PARAMETER_INTERMEDIATE_CAN_ACCEPT = "intermediate_can_accept";

        /// <summary>
        /// Lists the current user's privilege names, both global and for the schema ?database, as
        /// one column. GRANTEE holds text like 'user'@'host' while CURRENT_USER() returns
        /// user@host, so the quotes are stripped before comparing. Backslashes are stripped from
        /// TABLE_SCHEMA so that an escaped name such as my\_db matches my_db. UNION also drops
        /// names granted at both levels.
        /// </summary>
        private const string
            _SQL_SELECT_PRIVILEGES =
                @"SELECT PRIVILEGE_TYPE 
			FROM information_schema.USER_PRIVILEGES
			WHERE REPLACE(GRANTEE, ""'"", """") = CURRENT_USER() UNION
			SELECT PRIVILEGE_TYPE
			FROM information_schema.SCHEMA_PRIVILEGES
			WHERE REPLACE(GRANTEE, ""'"", """") = CURRENT_USER() AND REPLACE(TABLE_SCHEMA, '\\', '') = ?database";

        /// <summary>
        /// Privileges that CreateBackupConnection and BackupPrivilegesGranted require; every entry
        /// must appear, spelled exactly the same, among the names GetPrivileges returns.
        /// </summary>
        private static readonly string[]
            _BackupPrivileges = {
                "SELECT",
                "SHOW VIEW",
                "RELOAD",
                "REPLICATION CLIENT",
                "EVENT",
                "TRIGGER"
            };

        /// <summary>
        /// Privileges required by CreateRestoreConnection and RestorePrivilegesGranted, checked the
        /// same way as the backup list.
        /// </summary>
        private static readonly string[]
            _RestorePrivileges = {
                "CREATE",
                "DROP",
                "INSERT",
                "CREATE VIEW",
                "CREATE ROUTINE",
                "REPLICATION CLIENT"
            };

        /// <summary>
        /// Migration scripts create and change tables and write the migration entry.
        /// </summary>
        private static readonly string[]
            _MigrationPrivileges = {
                "CREATE",
                "ALTER",
                "INDEX",
                "INSERT"
            };

        #endregion

        #region [Public] {Methods}

        /// <summary>
        /// Reports whether the configured login holds every backup privilege, without showing any
        /// dialog. The connection is created here and disposed after the check. A refused login
        /// makes GetPrivileges return an empty list, so the result is then false.
        /// </summary>
        public static bool BackupPrivilegesGranted(DatabaseConnectionInfo connectionInfo)
            {
            Condition.ArgumentIsNotNull(connectionInfo, "connectionInfo");

            using (MySqlConnection connection = CreateConnection(connectionInfo))
                {
                List<string> grantedPrivileges = GetPrivileges(connection, connectionInfo.DataBase);
                return _BackupPrivileges.All(grantedPrivileges.Contains);
                }
            }

        /// <summary>
        /// Returns an unopened connection for a backup after the privilege check and a possible
        /// administrator login. Returns null when the user cancels the administrator dialog, so
        /// callers must test for null.
        /// </summary>
        public static MySqlConnection CreateBackupConnection(DatabaseConnectionInfo connectionInfo)
            {
            Condition.ArgumentIsNotNull(connectionInfo, "connectionInfo");

            return CreateConnection(connectionInfo, _BackupPrivileges, Resources.ActionNameBackup);
            }

        /// <summary>
        /// Builds an unopened, unpooled connection from the stored settings, using port 3306 when
        /// none is set. Without pooling, each Open starts a new server session; the caller owns
        /// disposal.
        /// </summary>
        public static MySqlConnection CreateConnection(DatabaseConnectionInfo connectionInfo)
            {
            Condition.ArgumentIsNotNull(connectionInfo, "connectionInfo");

            return new MySqlConnection(new MySqlConnectionStringBuilder
                {
                Server = connectionInfo.Host,
                Port = connectionInfo.Port ?? 3306,
                UserID = connectionInfo.UserName,
                Password = connectionInfo.Password,
                Database = connectionInfo.DataBase,
                SslMode = MySqlSslMode.Preferred,
                Pooling = false
                }.ToString());
            }

        /// <summary>
        /// Same settings as the plain overload, plus the given timeout in seconds for both
        /// connecting and each command, batched statements and compression. The private
        /// CreateConnection calls it with 300 for the connection it returns.
        /// </summary>
        public static MySqlConnection CreateConnection(DatabaseConnectionInfo connectionInfo, uint timeout)
            {
            Condition.ArgumentIsNotNull(connectionInfo, "connectionInfo");

            return new MySqlConnection(new MySqlConnectionStringBuilder
                {
                Server = connectionInfo.Host,
                Port = connectionInfo.Port ?? 3306,
                UserID = connectionInfo.UserName,
                Password = connectionInfo.Password,
                Database = connectionInfo.DataBase,
                SslMode = MySqlSslMode.Preferred,
                Pooling = false,
                ConnectionTimeout = timeout,
                AllowBatch = true,
                DefaultCommandTimeout = timeout,
                UseCompression = true
                }.ToString());
            }

        /// <summary>
        /// Builds an unopened connection from separate values instead of a DatabaseConnectionInfo,
        /// with a fixed 300-second connect timeout and port 3306 when port is null.
        /// </summary>
        public static MySqlConnection CreateConnection(string server, uint? port, string administrator, string password, string database)
            {
            return new MySqlConnection(new MySqlConnectionStringBuilder
                {
                Server = server,
                Port = port ?? 3306,
                UserID = administrator,
                Password = password,
                Database = database,
                SslMode = MySqlSslMode.Preferred,
                Pooling = false,
                ConnectionTimeout = 300
                }.ToString());
            }

        /// <summary>
        /// Prepares the insert of one migration row on the given connection but does not execute
        /// it; the caller runs and disposes the command. Solution is passed through LeftMax(100),
        /// and IntermediateCanAccept through ToStringLower, before binding.
        /// </summary>
        public static MySqlCommand CreateInsertMigrationEntryCommand(MySqlConnection connection, Migration migration)
            {
            Condition.ArgumentIsNotNull(connection, "connection");
            Condition.ArgumentIsNotNull(migration, "migration");

            MySqlCommand command = new MySqlCommand(_SQL_INSERT_MIGRATION, connection);
            command.Parameters.AddWithValue(_SQL_PARAMETER_SOLUTION, migration.Solution.LeftMax(100));
            command.Parameters.AddWithValue(_SQL_PARAMETER_DATE, migration.Date);
            command.Parameters.AddWithValue(_SQL_PARAMETER_NUMBER, migration.Number);
            command.Parameters.AddWithValue(_SQL_PARAMETER_INTERMEDIATE_CAN_ACCEPT, migration.IntermediateCanAccept.ToStringLower());
            return command;
            }

        /// <summary>
        /// Returns an unopened connection for running migration scripts after the same check and
        /// dialog loop as backup and restore, or null if the administrator dialog is cancelled.
        /// </summary>
        public static MySqlConnection CreateMigrationConnection(DatabaseConnectionInfo connectionInfo)
            {
            Condition.ArgumentIsNotNull(connectionInfo, "connectionInfo");

            return CreateConnection(connectionInfo, _MigrationPrivileges, Resources.ActionNameMigration);
            }

        /// <summary>
        /// Returns an unopened connection for a restore, or null when the administrator dialog is
        /// cancelled.
        /// </summary>
        public static MySqlConnection CreateRestoreConnection(DatabaseConnectionInfo connectionInfo)
            {
            Condition.ArgumentIsNotNull(connectionInfo, "connectionInfo");

            return CreateConnection(connectionInfo, _RestorePrivileges, Resources.ActionNameRestore);
            }

        /// <summary>
        /// Lists the schemas visible to the given login, leaving out information_schema,
        /// performance_schema and mysql. A MySqlException while connecting or reading is only
        /// traced, so the result is then empty or holds the names read so far; other exceptions
        /// propagate. The filter runs lazily when the caller enumerates the result.
        /// </summary>
        public static IEnumerable<string> GetAvailableDatabaseNames(string server, uint port, string user, string password)
            {
            MySqlConnection connection = new MySqlConnection(new MySqlConnectionStringBuilder
                {
                Server = server,
                Port = port,
                UserID = user,
                Password = password,
                SslMode = MySqlSslMode.Preferred
                }.ToString());

            List<string> databases = new List<string>();
            try
                {
                connection.Open();
                MySqlCommand command = new MySqlCommand("SHOW DATABASES", connection);
                MySqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                    {
                    databases.Add(reader[0].ToString());
                    }
                }
            catch (MySqlException e)
                {
                Trace.WriteLine(e);
                }

            return databases.Where(db => db != "information_schema" && db != "performance_schema" && db != "mysql");
            }

        /// <summary>
        /// Opens the given connection and reads the privilege names for database, so the connection
        /// must be closed on entry; it is left open for the caller to dispose. Any exception,
        /// including a refused login, is traced and turned into an empty list. The private
        /// CreateConnection treats that empty list as a connection failure rather than as missing
        /// rights.
        /// </summary>
        public static List<string> GetPrivileges(MySqlConnection connection, string database)
            {
            try
                {
                connection.Open();

                MySqlCommand command = new MySqlCommand(_SQL_SELECT_PRIVILEGES, connection);
                command.Parameters.AddWithValue(_SQL_PARAMETER_DATABASE, database);

                DataTable data = command.ExecuteReader().ToDataTable();
                // Select() without a filter returns every row, and the first column holds
                // PRIVILEGE_TYPE.
                return data.Select().Select(r => r[0].ToString()).ToList();
                }
            catch (Exception e)
                {
                Trace.WriteLine(e);
                return new List<string>();
                }
            }

        /// <summary>
        /// Same check as BackupPrivilegesGranted, against the restore list.
        /// </summary>
        public static bool RestorePrivilegesGranted(DatabaseConnectionInfo connectionInfo)
            {
            using (MySqlConnection connection = CreateConnection(connectionInfo))
                {
                List<string> grantedPrivileges = GetPrivileges(connection, connectionInfo.DataBase);
                return _RestorePrivileges.All(grantedPrivileges.Contains);
                }
            }

        /// <summary>
        /// Replaces every #get_database# marker in a script with the database name; a script
        /// without the marker comes back unchanged. Example: 'USE #get_database#;' with database
        /// 'shop' becomes 'USE shop;'.
        /// </summary>
        public static string CustomizeScript(string script, string database)
            {
            // ReSharper disable once UseStringInterpolation
            if (script.Contains("#get_database#"))
                {
                script = script.Replace("#get_database#", database);
                }

            return script;
            }

        #endregion

        #region [Private] {Methods}

        /// <summary>
        /// Runs the privilege check loop shared by the backup, restore and migration entry points.
        /// It works on a clone, so the caller's info keeps its own login. The first pass connects
        /// without a database, so the check does not depend on opening the target schema. On
        /// success it returns a new 300-second connection to the target database, built from the
        /// login that passed the check.
        /// </summary>
        private static MySqlConnection CreateConnection(DatabaseConnectionInfo connectionInfo, string[] requiredPrivileges, string actionName)
            {
            DatabaseConnectionInfo info = connectionInfo.Clone();
            string database = connectionInfo.DataBase;
            info.DataBase = string.Empty;

            while (true)
                {
                using (MySqlConnection connection = CreateConnection(info))
                    {
                    // The check connection is used only for this query and is disposed at the end
                    // of each pass.
                    List<string> grantedPrivileges = GetPrivileges(connection, database);
                    if (!requiredPrivileges.All(grantedPrivileges.Contains))
                        {
                        // No privileges at all means the query failed or the login was refused, so
                        // a connection error is shown instead of a list of missing rights.
                        if (grantedPrivileges.None())
                            {
                            MessageBoxEx.Show(Resources.MessageTextDatabaseConnectionFailure, Resources.MessageCaptionDatabaseConnectionFailure, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                        else
                            {
                            // Missing names are sorted and joined with ', ' by Concat. For a
                            // restore where only CREATE, DROP and INSERT are granted, the text is
                            // 'CREATE ROUTINE, CREATE VIEW, REPLICATION CLIENT'.
                            string requiredButNotGrantedPrivileges = requiredPrivileges.Where(p => !grantedPrivileges.Contains(p)).OrderBy(s => s).Concat(", ");

                            MessageBoxEx.Show(string.Format(Resources.MessageTextMissingPrivileges, actionName, requiredButNotGrantedPrivileges), Resources.MessageCaptionMissingPrivileges, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            }

                        // A confirmed dialog replaces the user and password in the clone, and the
                        // loop checks again, this time with the database set. Cancelling ends the
                        // loop with null. The loop keeps repeating as long as the dialog is
                        // confirmed and privileges are still missing.
                        DialogDatabaseAdministrator dialog = new DialogDatabaseAdministrator();
                        if (dialog.ShowDialog() == DialogResult.OK)
                            {
                            info.UserName = dialog.Administrator;
                            info.Password = dialog.Password;
                            info.DataBase = database;
                            continue;
                            }

                        return null;
                        }

                    // The returned connection is not opened; the caller opens and disposes it.
                    info.DataBase = database;
                    return CreateConnection(info, 300);
                    }
                }
            }

        #endregion
        }

    /// <summary>
    /// Win32 constants and a SendMessage import used to scroll a control vertically. The SB_ values
    /// are the request codes passed as wParam of WM_VSCROLL (0x115).
    /// </summary>
    public static class NativeMethods
        {
        public const uint WM_VSCROLL = 277;
        public const int SB_LINEUP = 0;
        public const int SB_LINEDOWN = 1;
        public const int SB_PAGEUP = 2;
        public const int SB_PAGEDOWN = 3;

        /// <summary> Tastenzustände während Drag and Drop (DragEventArgs.KeyState). </summary>
        public static class DragDrop
        {
            /// <summary>
            /// Bit flags in DragEventArgs.KeyState. Several keys can be held at once, so test one
            /// flag with (KeyState &amp; MK_CONTROL) != 0.
            /// </summary>
            public const int MK_SHIFT = 4;
            public const int MK_CONTROL = 8;
            public const int MK_ALT = 0x20;
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        internal static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Scrolls the control one step when the mouse cursor is near its top or bottom edge,
        /// measured in client coordinates. The 5-pixel page bands are tested before the 20-pixel
        /// line bands that contain them. With Height 200, Y = 197 pages down (197 + 5 &gt; 200) and
        /// Y = 190 moves one line down (190 + 20 &gt; 200). Nothing happens between the two
        /// 20-pixel bands, and each call moves at most one step.
        /// </summary>
        public static void Scroll(this Control control)
            {
            System.Drawing.Point point = control.PointToClient(Cursor.Position);
            if (point.Y + 5 > control.Height)
                {
                Scroll(control, SB_PAGEDOWN);
                return;
                }

            if (point.Y + 20 > control.Height)
                {
                Scroll(control, SB_LINEDOWN);
                return;
                }

            if (point.Y < 5)
                {
                Scroll(control, SB_PAGEUP);
                return;
                }

            if (point.Y < 20)
                {
                Scroll(control, SB_LINEUP);
                }
            }

        /// <summary>
        /// Sends WM_VSCROLL synchronously to the control's handle; reading Handle creates the
        /// handle if it does not exist yet.
        /// </summary>
        private static void Scroll(Control control, int wParam)
            {
            SendMessage(control.Handle, WM_VSCROLL, (IntPtr)wParam, IntPtr.Zero);
            }
        }

    /// <summary>
    /// Feeds a sequence to SendPart in packages, reports progress after each package, and stops as
    /// soon as ReceiveAborted returns true.
    /// </summary>
    public sealed class PackageExecution<T>
        {
        #region Constructors and Destructors

        /// <summary>
        /// packageSize is passed unchanged to the Packages extension that splits the input.
        /// </summary>
        public PackageExecution(int packageSize)
            {
            _packageSize = packageSize;
            }

        #endregion

        #region Events

        /// <summary>
        /// These are public delegate fields rather than events, and any of them may stay null. A
        /// null ReceiveAborted counts as never aborted.
        /// </summary>
        public Func<bool> ReceiveAborted;
        public Action<IEnumerable<T>> SendPart;
        public Action<int, int> SendProgress;

        #endregion

        #region [Public] {Methods}

        /// <summary>
        /// Returns true only when every non-empty package was sent and no abort was reported. Abort
        /// is checked before the first package, after each package, and once more at the end. Each
        /// package is copied to an array, so SendPart and the size count see the same items.
        /// SendProgress gets the running total and the package size: if Packages yields 100, 100
        /// and 50 items, the calls are (100, 100), (200, 100) and (250, 50). An abort never
        /// interrupts a package already running.
        /// </summary>
        public bool Execute(IEnumerable<T> list)
            {
            int progress = 0;

            if (IsAborted())
                {
                return false;
                }

            foreach (IEnumerable<T> package in list.Packages(_packageSize).Where(p => p.Any()))
                {
                T[] dataSource = package.ToArray();
                ExecutePart(dataSource);

                int size = dataSource.Length;
                progress += size;
                Progress(progress, size);
                if (IsAborted())
                    {
                    return false;
                    }
                }

            return !IsAborted();
            }

        /// <summary>
        /// Builds a runner with the three callbacks and executes it once.
        /// </summary>
        public static bool ExecuteInPackages(IEnumerable<T> list, int packageSize, Action<IEnumerable<T>> executePart, Action<int, int> sendProgress, Func<bool> receiveAborted)
            {
            return new PackageExecution<T>(packageSize)
                   {
                   SendPart = executePart,
                   SendProgress = sendProgress,
                   ReceiveAborted = receiveAborted
                   }.Execute(list);
            }

        #endregion

        #region [Private] {Methods}

        private void ExecutePart(IEnumerable<T> package)
            {
            SendPart?.Invoke(package);
            }

        private bool IsAborted()
            {
            return ReceiveAborted?.Invoke() ?? false;
            }

        private void Progress(int count, int step)
            {
            SendProgress?.Invoke(count, step);
            }

        #endregion

        #region Fields

        private readonly int _packageSize;

        #endregion
        }

    public static class PasswordTester
        {
        /// <summary>
        /// Accepts a password only if it has at least 8 characters, a digit, a character that is
        /// neither letter, digit nor underscore, and at least 5 distinct characters. Example:
        /// 'aaaa1!aa' fails the last rule with only 3 distinct characters, while 'abcd1!xy' passes.
        /// A null password throws.
        /// </summary>
        public static bool IsSecure(string password)
            {
            if (password.Length < 8)
                {
                return false;
                }

            if (!System.Text.RegularExpressions.Regex.IsMatch(password, @"\d"))
                {
                return false;
                }

            if (!System.Text.RegularExpressions.Regex.IsMatch(password, @"\W"))
                {
                return false;
                }

            if (password.Distinct().Count() < 5)
                {
                return false;
                }

            return true;
            }
        }
    }
