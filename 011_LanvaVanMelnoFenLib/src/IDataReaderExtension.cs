using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary>
    /// Extensions for IDataReader
    /// </summary>
    public static class IDataReaderExtension
    {
        #region Methods

        /// <summary>
        /// Reads all the rows from <paramref name="reader"/> and allows it to be stored in a <see cref="DataTable"/>
        /// </summary>
        /// <param name="reader"><see cref="IDataReader"/> to extend</param>
        /// <returns>A <see cref="DataTable"/>, that the caller will own. That AcceptChanges() has been called on and the RowState on all rows is Unchanged</returns>        
        public static DataTable ToDataTable(this IDataReader reader)
        {
            var nFields = reader.FieldCount;
            var ret = new DataTable();

            for (var i = 0; i < nFields; i++)
            {
                // Column names and types come from the reader schema. Duplicate column names make
                // Columns.Add throw.
                ret.Columns.Add(reader.GetName(i), reader.GetFieldType(i));
            }

            // One buffer is reused for every row. Rows.Add stores the values in the new row, so
            // later overwrites do not change earlier rows.
            var items = new object[nFields];

            while (reader.Read())
            {
                reader.GetValues(items);
                ret.Rows.Add(items);
            }

            // After this every row is Unchanged rather than Added.
            ret.AcceptChanges();
            return ret;
        }

        /// <summary>
        /// Producer and consumer: rows are read on the calling thread and loaded into the table on
        /// a worker task.
        /// </summary>
        public static DataTable ToDataTable2(this IDataReader reader)
        {
            var nFields = reader.FieldCount;

            var queue = new BlockingCollection<object[]>();

            var readTask = Task<DataTable>.Factory.StartNew(() =>
            {
                var dt = new DataTable();

                for (var i = 0; i < nFields; i++)
                {
                    dt.Columns.Add(reader.GetName(i), reader.GetFieldType(i));
                }

                foreach (var item in queue.GetConsumingEnumerable())
                {
                    dt.Rows.Add(item);
                }

                dt.AcceptChanges();
                return dt;
            });

            while (reader.Read())
            {
                // A fresh array per row is required, because the worker may add it to the table
                // after the next Read.
                var items = new Object[nFields];
                reader.GetValues(items);
                queue.Add(items);
            }

            // Without CompleteAdding the consuming loop never ends and Result blocks forever.
            queue.CompleteAdding();

            // Blocks until the worker finishes. An exception in the worker surfaces here wrapped
            // in an AggregateException.
            return readTask.Result;
        }

        /// <summary>
        /// Reads all the rows from all the results in <paramref name="reader"/> and allows it to be stored in an Array of <see cref="DataTable"/>
        /// </summary>
        /// <param name="reader"><see cref="IDataReader"/> to extend</param>
        /// <returns>An array of <see cref="DataTable"/>, one for each result in the <paramref name="reader"/>.  Each table in the array will be created as per <see cref="ToDataTable"/> 
        /// will be at the postionally in the array corresponding to it's position in the <paramref name="reader"/>.</returns>
        public static DataTable[] ToDataTables(this IDataReader reader)
        {
            var queue = new List<DataTable>();

            // do-while reads the current result set before NextResult. A reader positioned on one
            // empty result still yields one empty table.
            do
            {
                queue.Add(reader.ToDataTable());
            }
            while (reader.NextResult());

            return queue.ToArray();
        }

        #endregion
    }
}
