using System;
using System.Windows.Forms;

namespace LanvaVan.MelnoFen.Lib {

    public partial class ExcelExporterRoot {

        /// <summary>
        /// Öffnet die geschriebene Arbeitsmappe mit der Standardanwendung für .xlsx-Dateien, in der
        /// sie gedruckt werden kann. Ein Fehler wird unter dem Titel gemeldet.
        /// </summary>
        public bool PrintPreview(string file, string title) {
            try {
                System.Diagnostics.Process.Start(file);
                return true;
            }
            catch (Exception ex) {
                MessageBox.Show(ex.Message, title);
            }
            return false;
        }
    }
}
