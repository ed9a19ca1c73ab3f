using System;

namespace LanvaVan.MelnoFen.Lib
{
    [Flags]
    public enum ContextFunctionCategory
    {
        None = 0,
        ManageButNotDelete = 1 << 0,
        Report = 1 << 1,
        /// <summary>
        /// The bits do not overlap, so the XOR equals 1 | 2 = 3: ManageButNotDelete and Report
        /// together.
        /// </summary>
        NotDelete = ManageButNotDelete ^ Report,
        Delete = 1 << 2,
        /// <summary>
        /// Manage is 1 | 4 = 5, and All is 1 | 2 | 4 = 7. Test membership with HasFlag or a mask,
        /// not equality.
        /// </summary>
        Manage = ManageButNotDelete | Delete,
        All = ManageButNotDelete | Report | Delete,
        /// <summary>
        /// Functions of the application that change nothing here, such as an export: 1 | 2 = 3.
        /// </summary>
        Application = NotDelete,
        /// <summary>
        /// Editing, deleting included: 1 | 4 = 5.
        /// </summary>
        Edit = Manage
    }
}
