/*
 * Class attribute, usable several times on one class and not inherited, that pairs an
 * authorization path (kept by PathAttribute) with a caption and a description. The texts are
 * either given directly or looked up by property name on a resource type.
 */
namespace LanvaVan.MelnoFen.Lib
{
    using System;
    using System.Reflection;

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public class AuthorizationItemAttribute : PathAttribute
    {
        public AuthorizationItemAttribute(Type resources, string captionProperty, string descriptionProperty, string path) : base(path)
        {
            // Looks for a static non-public property with the given name on the resource type and
            // reads it with a null target; if no such property exists, the name itself is used, so
            // an unknown key "Foo" gives Caption "Foo".
            var captionPropertyInfo = resources.GetProperty(captionProperty, BindingFlags.Static | BindingFlags.NonPublic);
            Caption = (captionPropertyInfo != null) ? (string)captionPropertyInfo.GetValue(null, null) : captionProperty;

            var descriptionPropertyInfo = resources.GetProperty(descriptionProperty, BindingFlags.Static | BindingFlags.NonPublic);
            Description = (descriptionPropertyInfo != null) ? (string)descriptionPropertyInfo.GetValue(null, null) : descriptionProperty;
        }

        /// <summary>
        /// Takes caption and description as literal texts, with no resource lookup.
        /// </summary>
        public AuthorizationItemAttribute(string caption, string description, string path) : base(path)
        {
            Caption = caption;
            Description = description;
        }

        public string Caption { get; private set; }

        public string Description { get; private set; }
    }
}
