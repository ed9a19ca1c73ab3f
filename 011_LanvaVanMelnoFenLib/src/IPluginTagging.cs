/*
 * Plugin contract for tags bound to objects of one IIdObject class: per target and kind it gets,
 * lists available, sets and deletes tags, and it can reload them.
 */
using System.Collections.Generic;
using MelnoFen.Kernel.Interfaces;

namespace LanvaVan.MelnoFen.Lib
{
	public interface IPluginTagging<T> : IPlugin
		where T : class, IIdObject
	{
        List<Tag<T>> Get(T target, string kind);

        List<Tag<T>> GetAll(T target);

        List<Tag<T>> GetAvailable(T target, string kind);

        List<Tag<T>> Get(string kind, bool bindTarget);

        List<Tag<T>> GetAvailable(string kind, bool bindTarget);

        void ReLoadAsync();

        Tag<T> Set(T target, string kind, string value);

        /// <summary>
        /// Batch overload that sets several tags from TagParams in one call and returns a list of
        /// tags.
        /// </summary>
        List<Tag<T>> Set(params TagParams<T>[] tagParams);

        void Delete(params Tag<T>[] tags);
	}
}
