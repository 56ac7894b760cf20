/*
 * Hosts both the adapter and store-and-forward services in one service process.
 */
namespace Dorvafen.ScriptExchangeAdapter.StandardAdapter
{
    using System.ServiceProcess;

    static class Program
    {
        static void Main()
        {
            ServiceBase.Run(new ServiceBase[] { new AdapterServiceHost(), new StoreAndForwardServiceHost() });
        }
    }
}
