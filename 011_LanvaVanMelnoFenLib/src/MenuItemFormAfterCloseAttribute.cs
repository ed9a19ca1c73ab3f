using System;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary>
    /// Attribut für IMenuItem.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
    public class MenuItemFormAfterCloseAttribute : Attribute
    {
    }
}
