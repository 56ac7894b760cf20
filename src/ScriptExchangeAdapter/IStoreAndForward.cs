namespace Dorvafen.ScriptExchangeAdapter
{
    using System.ServiceModel;

    /// <summary>
    /// The store-and-forward service contract: the generated StoreMessage operation, so that
    /// StoreAndForwardClient reaches it, and what the service host needs to forward on its timer.
    /// </summary>
    [ServiceContract(Namespace = "http://dorvafen.com.au/integration/v1")]
    public interface IStoreAndForward : StandardAdapter.StoreAndForward.IStoreAndForward
    {
        int IntervalInSeconds { get; }

        void ForwardMessages();
    }
}
