using System.Collections.Generic;

namespace LanvaVan.Base.Lib
{
    /// <summary> Breiten und Sichtbarkeit der Spalten einer Tabelle, je Spaltenname. </summary>
    public interface ISettingColumnsBase
    {
        Dictionary<string, int> ColumnsWidth { get; set; }

        string[] VisibleColumns { get; set; }
    }
}
