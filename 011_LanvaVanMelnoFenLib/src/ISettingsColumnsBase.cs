using System.Collections.Generic;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary>
    /// Settings for Grid Columns
    /// </summary>
    public interface ISettingsColumnsBase : ISettingsFormUserViewsBase
    {
        /// <summary>
        /// Columns order Dictionary: key Column-Name, value Column-Index
        /// May changed!
        /// </summary>
        Dictionary<string, int> ColumnsOrder { get; set; }

        /// <summary>
        /// Columns with Dictionary: key Column-Name, value Column-Width
        /// </summary>
        Dictionary<string, int> ColumnsWidth { get; set; }

        /// <summary>
        /// Columns visible, Set on gridview its the Columns are visible if the name is in this Dictionary
        /// </summary>
        string[] VisibleColumns { get; set; }
    }
}
