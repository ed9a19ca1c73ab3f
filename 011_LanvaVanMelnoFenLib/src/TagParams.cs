/*
 * Carries a tag's kind, target and value as plain public fields.
 */
namespace LanvaVan.MelnoFen.Lib
{
    public sealed class TagParams<T>: IPackageExecutionObject
    {
        public string Kind;
        public T Target;
        public string Value;
    }
}
