using System.Collections.Generic;
using MelnoFen.Kernel.Interfaces;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary>
    /// Plugin for collecting tags of tag holder objects.
    /// </summary>
    public interface IPluginTagProviderTagObjects : IPlugin
    {
        /// <summary>
        /// Collects the tags of the given tag holder object.
        /// </summary>
        /// <returns>IEnumerable&lt;Tag&gt;.</returns>
        IEnumerable<Tag> GetProgrammaticallyTags(ITagHolderObject tagHolderObject);

        /// <summary>
        /// Rank used to order providers.
        /// </summary>
        int Rank { get; }
    }
}
