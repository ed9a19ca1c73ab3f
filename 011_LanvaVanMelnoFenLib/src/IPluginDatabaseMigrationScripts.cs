/*
 * Plugin contract supplying a sequence of Migration objects via GetMigrations.
 */
using System.Collections.Generic;
using MelnoFen.Kernel.Interfaces;

namespace LanvaVan.MelnoFen.Lib
{
	public interface IPluginDatabaseMigrationScripts : IPlugin
	{
        IEnumerable<Migration> GetMigrations();
	}
}
