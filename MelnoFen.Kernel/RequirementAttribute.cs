using System;

namespace MelnoFen.Kernel.Attributes
{
    /// <summary> Kennzeichnet eine Eigenschaft, die der Kernel vor Init mit dem Plugin ihres Typs füllt. </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class RequirementAttribute : Attribute
    {
    }
}
