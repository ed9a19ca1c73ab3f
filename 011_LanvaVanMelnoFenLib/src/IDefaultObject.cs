/*
 * Lets an object report whether it is the default one.
 */
namespace LanvaVan.MelnoFen.Lib
{
    public interface IDefaultObject
    {
        #region Properties

        bool IsDefault { get; }

        #endregion Properties
    }
}
