/*
 * Attribute that carries a single AddDataEnum value, fixed when constructed and read back through
 * Option.
 */
namespace LanvaVan.MelnoFen.Lib
{
    using System;

    public class AddDataAttribute : Attribute
    {
        public AddDataAttribute(AddDataEnum option)
        {
            this.Option = option;
        }

        public AddDataEnum Option { get; protected set; }
    }
}
