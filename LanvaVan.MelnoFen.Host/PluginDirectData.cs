/*
 * Runs SQL statements looked up by namespace and name in Config objects added through AddConfig,
 * binding parameters by the statement's type mappings, against the database made active by
 * PluginDbConnection. On ActiveChanged it first raises DatabaseClosed for any previously opened
 * database and then DatabaseOpened for the new one. With no active database, every statement call
 * throws. Outside an ambient System.Transactions transaction, each call opens and disposes its own
 * connection. Inside one, calls share a connection until the transaction completes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Transactions;
using System.Xml;
using LanvaVan.MelnoFen.Lib;
using MelnoFen.Kernel.Attributes;
using MelnoFen.Kernel.Classes;
using MySql.Data.MySqlClient;

namespace LanvaVan.MelnoFen.Host
{
    /// <summary>
    /// Führt die benannten Anweisungen der Statement-Konfigurationen auf der aktiven Datenbank aus.
    /// Innerhalb einer Transaktion teilen sich alle Aufrufe eine Verbindung.
    /// </summary>
    public class PluginDirectData : Plugin, IPluginDirectData
    {
        /// <summary>
        /// Accessed only under its own lock; a second AddConfig for the same namespace replaces the
        /// earlier config.
        /// </summary>
        private readonly Dictionary<string, Config> _configs = new Dictionary<string, Config>();
        /// <summary>
        /// Keyed by the transaction's local identifier. An entry lives from the first statement in
        /// a transaction until its TransactionCompleted handler removes it and disposes the
        /// connection.
        /// </summary>
        private readonly Dictionary<string, MySqlConnection> _transactionConnections = new Dictionary<string, MySqlConnection>();
        private DatabaseConnectionInfo _opened;

        public event EventHandler DatabaseClosed;
        public event EventHandler DatabaseOpened;

        [Requirement]
        public IPluginDbConnection PluginDbConnection { get; set; }

        public override void Init()
        {
            PluginDbConnection.ActiveChanged += PluginDbConnection_ActiveChanged;
        }

        public void AddConfig(string @namespace, XmlDocument doc)
        {
            lock (_configs)
            {
                _configs[@namespace] = new Config(doc);
            }
        }

        public DataTable[] ExecuteRead(string ns, string statementName, params object[] parameters)
        {
            return Execute(ns, statementName, parameters, command =>
            {
                using (var reader = command.ExecuteReader())
                {
                    // Each command can return several result sets, and the per-command arrays are
                    // flattened in command order.
                    return reader.ToDataTables();
                }
            }).SelectMany(t => t).ToArray();
        }

        /// <returns> Bei einem Insert die erste neue Id, sonst die Anzahl der geänderten Zeilen. </returns>
        public int ExecuteNonQuery(string ns, string statementName, params object[] parameters)
        {
            return Execute(ns, statementName, parameters, command =>
            {
                var rows = command.ExecuteNonQuery();
                // When the command produced an auto-increment id, that id replaces the row count.
                // In batch mode, only the first command's result is returned.
                return command.LastInsertedId > 0 ? (int)command.LastInsertedId : rows;
            }).First();
        }

        public object ExecuteScalar(string nameSpace, string statementName, params object[] parameters)
        {
            // In batch mode, only the first command's scalar is returned.
            return Execute(nameSpace, statementName, parameters, command => command.ExecuteScalar()).First();
        }

        public void ExecuteScripts(IEnumerable<string> scripts)
        {
            ExecuteScripts(scripts, PluginDbConnection.Active);
        }

        public void ExecuteScripts(IEnumerable<string> scripts, DatabaseConnectionInfo connectionInfo)
        {
            // Scripts run in the given order on one connection; a script that throws leaves the
            // later ones unrun.
            using (var connection = MySqlUtil.CreateConnection(connectionInfo, 300))
            {
                connection.Open();
                foreach (var script in scripts)
                {
                    new MySqlScript(connection, MySqlUtil.CustomizeScript(script, connectionInfo.DataBase)).Execute();
                }
            }
        }

        /// <summary>
        /// Ohne Wiederholungsabschnitt wird die Anweisung je Parametersatz ausgeführt, mit ihm
        /// einmal mit allen Sätzen.
        /// </summary>
        private List<T> Execute<T>(string ns, string statementName, object[] parameters, Func<MySqlCommand, T> execute)
        {
            Config config;
            lock (_configs)
            {
                config = _configs[ns];
            }

            // repeats is the number of parameter sets in this call, as computed by the config.
            var repeats = config.GetRepeats(statementName, parameters);
            var commands = new List<Tuple<string, DataTypeMapping[], object[]>>();
            // In batch mode the same SQL runs once per set, each with the next slice of
            // parameters. For example, three mappings, six parameters and repeats 2 give slices
            // 0–2 and 3–5.
            if (config.RepeatsAsBatch(statementName))
            {
                var mappings = config.GetDataTypeMappings(statementName);
                for (var i = 0; i < repeats; i++)
                {
                    commands.Add(Tuple.Create(config.GetSql(statementName), mappings, parameters.Skip(i * mappings.Length).Take(mappings.Length).ToArray()));
                }
            }
            else
            {
                // Otherwise there is one command, whose SQL and mappings the config expands for
                // repeats, and it receives the full parameter array.
                commands.Add(Tuple.Create(config.GetSql(statementName, repeats), config.GetDataTypeMappings(statementName, repeats), parameters));
            }

            // owned tells whether this call opened the connection and must dispose it; a
            // transaction's connection stays open for later calls.
            var connection = GetConnection(out var owned);
            try
            {
                var results = new List<T>();
                foreach (var entry in commands)
                {
                    using (var command = new MySqlCommand(entry.Item1, connection))
                    {
                        for (var i = 0; i < entry.Item2.Length; i++)
                        {
                            var mapping = entry.Item2[i];
                            // The type name is parsed case-insensitively into MySqlDbType. Mapping
                            // i binds parameter i, so mappings and parameters must line up by
                            // position.
                            var parameter = command.Parameters.Add(mapping.Column, (MySqlDbType)Enum.Parse(typeof(MySqlDbType), mapping.Type, true), mapping.Size);
                            parameter.Value = ToDbValue(entry.Item3[i]);
                        }
                        results.Add(execute(command));
                    }
                }
                return results;
            }
            finally
            {
                if (owned)
                {
                    connection.Dispose();
                }
            }
        }

        private MySqlConnection GetConnection(out bool owned)
        {
            // Transaction.Current is the ambient transaction, for example from a TransactionScope;
            // null means none.
            var transaction = Transaction.Current;
            owned = transaction == null;
            if (owned)
            {
                return Open();
            }

            lock (_transactionConnections)
            {
                var id = transaction.TransactionInformation.LocalIdentifier;
                if (!_transactionConnections.TryGetValue(id, out var connection))
                {
                    connection = Open();
                    _transactionConnections.Add(id, connection);
                    // The handler is registered only when the connection is first created, so each
                    // transaction's connection is disposed once.
                    transaction.TransactionCompleted += (sender, e) =>
                    {
                        lock (_transactionConnections)
                        {
                            _transactionConnections.Remove(id);
                        }
                        connection.Dispose();
                    };
                }
                return connection;
            }
        }

        private MySqlConnection Open()
        {
            // Throws when no database is active, that is, before the first ActiveChanged with a
            // non-null value or after a switch to null.
            var connection = MySqlUtil.CreateConnection(_opened ?? throw new InvalidOperationException("Es ist keine Datenbank geöffnet."));
            connection.Open();
            return connection;
        }

        /// <summary>
        /// Converts values for binding: null becomes DBNull, objects with an id are bound by their
        /// Id, enums by their name, and booleans via ToStringLower; all other values pass
        /// unchanged.
        /// </summary>
        private static object ToDbValue(object value)
        {
            switch (value)
            {
                case null:
                    return DBNull.Value;
                case IIdObject idObject:
                    return idObject.Id;
                case Enum _:
                    return value.ToString();
                case bool b:
                    return b.ToStringLower();
                default:
                    return value;
            }
        }

        private void PluginDbConnection_ActiveChanged(object sender, EventArgs e)
        {
            // Closing is reported only when a database was open, and _opened is cleared before
            // that event, so handlers see no database open.
            if (_opened != null)
            {
                _opened = null;
                DatabaseClosed?.Invoke(this, EventArgs.Empty);
            }

            _opened = PluginDbConnection.Active;
            if (_opened != null)
            {
                DatabaseOpened?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
