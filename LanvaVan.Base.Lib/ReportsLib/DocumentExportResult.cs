using System.Collections.Generic;
using LanvaVan.Base.Lib;

namespace LanvaVan.Base.ReportsLib
{
    /// <summary> Die beim Export abgelegten Belege: je Buchungskreis und Spalte der Pfad der Datei. </summary>
    public class DocumentExportResult
    {
        private readonly Dictionary<ReportColumnProxy, Dictionary<AccountingCircle, string>> _files = new Dictionary<ReportColumnProxy, Dictionary<AccountingCircle, string>>();

        public void Add(ReportColumnProxy column, AccountingCircle circle, string file)
        {
            if (!_files.ContainsKey(column))
            {
                _files.Add(column, new Dictionary<AccountingCircle, string>());
            }
            _files[column][circle] = file;
        }

        /// <summary> Der Pfad des abgelegten Belegs oder null. </summary>
        public string GetFile(ReportColumnProxy column, AccountingCircle circle)
        {
            Dictionary<AccountingCircle, string> files;
            string file;
            return _files.TryGetValue(column, out files) && files.TryGetValue(circle, out file) ? file : null;
        }
    }
}
