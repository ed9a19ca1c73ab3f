/*
 * Plugin contract exposing a System.Type through Contract.
 */
using MelnoFen.Kernel.Interfaces;

namespace LanvaVan.MelnoFen.Lib
{
	public interface IPluginWcfService : IPlugin
	{
        System.Type Contract { get; }
	}
}
