using System;
using System.Collections.Generic;

namespace LanvaVan.Documents.Lib
{
    /// <summary> Ein Ordner für Belege; Parent ist die Id des übergeordneten Ordners, null für die oberste Ebene. </summary>
    public class Folder
    {
        public int Id { get; set; }

        public int? Parent { get; set; }

        public string Name { get; set; }

        public string UserCreation { get; set; }

        public DateTime TimeCreation { get; set; }

        /// <summary> Die untergeordneten Ordner. </summary>
        public List<Folder> Folders { get; } = new List<Folder>();
    }
}
