using System.ComponentModel.DataAnnotations;
using LanvaVan.MelnoFen.Lib.Properties;

namespace LanvaVan.MelnoFen.Lib
{
	/// <summary>
	/// Common number, name and description shape; the display names come from the library
	/// resources.
	/// </summary>
	public interface INumberNameDescriptionObject
	{
        /// <summary>
        /// Wrapper for DisplayName attribute of property Number
        /// </summary>
        [Display(ResourceType = typeof(Resources), Name = "DisplayNameNumber")]
        string Number { get; }

        /// <summary>
        /// Wrapper for DisplayName attribute of property Name
        /// </summary>
        [Display(ResourceType = typeof(Resources), Name = "DisplayNameName")]
        string Name { get; }

        /// <summary>
        /// Wrapper for DisplayName attribute of property Description
        /// </summary>
        [Display(ResourceType = typeof(Resources), Name = "DisplayNameDescription")]
        string Description { get; }
    }
}
