namespace Dorvafen.ScriptExchangeAdapter
{
    using System;

    /// <summary>
    /// Holds the process's one store-and-forward provider, made on first use.
    /// </summary>
    public static class StoreAndForwardManager
    {
        private static readonly Lazy<IStoreAndForward> provider = new Lazy<IStoreAndForward>(() => new StoreAndForwardProvider());

        public static IStoreAndForward Provider
        {
            get { return provider.Value; }
        }
    }
}
