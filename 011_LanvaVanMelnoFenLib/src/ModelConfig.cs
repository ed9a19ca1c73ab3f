/*
 * Generates the XML statement configuration of a table model: a select that fetches rows with ids
 * above a last seen id, an insert for the given columns plus creating user and creation time, and
 * for deletable tables a left join on the table's deletion table and a delete statement that
 * inserts into it. Each column spec "name:mapping" supplies both the column name and the mapping
 * of its insert parameter, chosen from the fixed datamapping list.
 */
using System.Linq;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary>
    /// Die Statement-Konfiguration eines Modells über einer Tabelle: select (neuere Zeilen und,
    /// bei löschbaren Objekten, neuere Löschungen aus table_deletion), insert und delete. Spalten
    /// werden als "name:mapping" angegeben; die Mappings sind id, text, date, amount, time (Datum mit Uhrzeit) und memo (langer Text).
    /// </summary>
    internal static class ModelConfig
    {
        public static string Create(string table, string condition, bool deletable, params string[] columns)
        {
            // Keeps the part before the first colon; a spec without a colon still yields a name
            // here, but the insert datatype lookup at index 1 then throws.
            var names = columns.Select(c => c.Split(':')[0]).ToArray();
            // For deletable tables a row is selected again when it is new or has a newer deletion,
            // so callers pass both last_id and last_deletion; a null condition becomes TRUE, and
            // "&gt;" is escaped because the SQL sits inside XML.
            var select = deletable
                ? $"SELECT t.*, d.id AS id_deletion, d.user_creation AS user_deletion, d.time_creation AS time_deletion FROM `{table}` t LEFT JOIN {table}_deletion d ON d.target = t.id WHERE ({condition ?? "TRUE"}) AND (t.id &gt; ?last_id OR d.id &gt; ?last_deletion) ORDER BY t.id"
                : $"SELECT t.* FROM `{table}` t WHERE ({condition ?? "TRUE"}) AND t.id &gt; ?last_id ORDER BY t.id";
            // Example: columns "name:text" and "sum:amount" give "INSERT INTO `t` (`name`, `sum`,
            // user_creation, time_creation)" with the values tuple "(?name, ?sum, ?user_creation,
            // NOW())" inside the repeat element.
            var insert = $"INSERT INTO `{table}` ({string.Join(", ", names.Select(n => "`" + n + "`"))}, user_creation, time_creation) VALUES " +
                         $"<repeat delimiter=\", \">({string.Join(", ", names.Select(n => "?" + n))}, ?user_creation, NOW())</repeat>";

            return $@"<config xmlns=""http://lanvavan.de/DBConfig"">
  <datamapping name=""id"" type=""Int32"" length=""11""/>
  <datamapping name=""text"" type=""VarChar"" length=""600""/>
  <datamapping name=""date"" type=""Date"" length=""0""/>
  <datamapping name=""amount"" type=""Decimal"" length=""15""/>
  <datamapping name=""time"" type=""DateTime"" length=""0""/>
  <datamapping name=""memo"" type=""MediumText"" length=""16777215""/>
  <statement name=""select"">
    <sql>{select}</sql>
    <datatype column=""last_id"" map=""id""/>{(deletable ? @"
    <datatype column=""last_deletion"" map=""id""/>" : "")}
  </statement>
  <statement name=""insert"">
    <sql>{insert}</sql>{string.Concat(columns.Select(c => $@"
    <datatype column=""{c.Split(':')[0]}"" map=""{c.Split(':')[1]}""/>"))}
    <datatype column=""user_creation"" map=""id""/>
  </statement>{(deletable ? $@"
  <statement name=""delete"">
    <sql>INSERT INTO {table}_deletion (target, user_creation, time_creation) VALUES <repeat delimiter="", "">(?target, ?user_deletion, NOW())</repeat></sql>
    <datatype column=""target"" map=""id""/>
    <datatype column=""user_deletion"" map=""id""/>
  </statement>" : "")}
</config>";
        }
    }
}
