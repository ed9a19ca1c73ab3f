/*
 * Describes a context function on a class through a required Type plus caption, category, image,
 * rank, resources and shortcut settings. One class can carry several, and subclasses do not
 * inherit them.
 */
using System;
using System.Windows.Forms;

namespace LanvaVan.MelnoFen.Lib.Attributes
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
    public class ContextFunctionAttribute : Attribute
    {
        public ContextFunctionAttribute(Type type)
        {
            Type = type;
            // Caption, Execute, CanExecute and Image default to their own property names, Category
            // to All, and Shortcut to no key, while Rank and Resources stay null.
            Caption = "Caption";
            Category = ContextFunctionCategory.All;
            Execute = "Execute";
            CanExecute = "CanExecute";
            Image = nameof(Image);
            Shortcut = Keys.None;
        }

        public string CanExecute { get; set; }
        public string Caption { get; set; }
        public ContextFunctionCategory Category { get; set; }
        public string Execute { get; set; }
        public string Image { get; set; }
        public string Rank { get; set; }
        public Type Resources { get; set; }
        public Keys Shortcut { get; set; }
        public Type Type { get; }
    }
}
