/*
 * Saves transfer protocols on a thread-pool task. Each one is saved separately, but all inside one
 * transaction that commits only after the last save. Any exception is caught and discarded. The
 * async void method gives its caller no task to await.
 */
using System;
using System.Transactions;
using LanvaVan.Base.Lib;
using LanvaVan.MelnoFen.Lib;
using System.Threading.Tasks;

namespace LanvaVan.Payment.Lib
{
	public class UtilCommon
	{
		public static async void WriteTransferProtocolsAsync(TransferProtocol[] transferProtocols, IPluginModelFacade pluginModelFacade)
		{
			await Task.Run(()=>{
				_WriteTransferProtocols(transferProtocols,pluginModelFacade);
			});
		}

		static void _WriteTransferProtocols(TransferProtocol[] transferProtocols, IPluginModelFacade pluginModelFacade)
		{
			try {
				using(var ts = new TransactionScope()) {
					foreach(var transferProtocol in transferProtocols) {
						pluginModelFacade.Save(new [] { transferProtocol });
					}
					// Without Complete, disposing the scope rolls back every save made so far.
					ts.Complete();
				}
			}
			catch(Exception) {}
		}
	}
}
