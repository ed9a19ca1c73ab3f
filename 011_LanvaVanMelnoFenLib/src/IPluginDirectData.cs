/*
 * Plugin contract for direct database access: statements are addressed by a namespace and a
 * statement name and run for tables, an int result or a single scalar, raw scripts run against the
 * active or a given connection, and XML configuration is added per namespace. Two events announce
 * the database opening and closing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using MelnoFen.Kernel.Interfaces;

namespace LanvaVan.MelnoFen.Lib
{
	public interface IPluginDirectData : IPlugin
	{
        event EventHandler DatabaseClosed;
        event EventHandler DatabaseOpened;

        /// <summary>
        /// Returns an array of DataTable, so one statement may yield several result tables.
        /// </summary>
        DataTable[] ExecuteRead(string ns, string statementName, params object[] parameters);
        int ExecuteNonQuery(string ns, string statementName, params object[] parameters);
        void ExecuteScripts(IEnumerable<string> scripts);
        void ExecuteScripts(IEnumerable<string> scripts, DatabaseConnectionInfo connectionInfo);
        /// <summary>
        /// The @ prefix escapes the C# keyword so the parameter can be named namespace.
        /// </summary>
        void AddConfig(string @namespace, XmlDocument doc);

        object ExecuteScalar(string nameSpace, string statementName, params object[] parameters);
	}
}
