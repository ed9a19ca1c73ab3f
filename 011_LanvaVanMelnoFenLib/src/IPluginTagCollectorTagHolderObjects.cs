using System.Collections.Generic;
using MelnoFen.Kernel.Interfaces;

namespace LanvaVan.MelnoFen.Lib
{
	/// <summary>
	/// Collects tags of tag holder objects.
	/// </summary>
	public interface IPluginTagCollectorTagHolderObjects : IPlugin
	{
        /// <summary>
        /// Collects all tags of articles.
        /// </summary>
        /// <returns>IEnumerable&lt;Tag&gt;.</returns>
        IEnumerable<Tag> GetProgrammaticallyTags(ITagHolderObject tagHolderObject);
    }
}
