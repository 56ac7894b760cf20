/*
 * Builds a ChannelFactory from a named client endpoint in configuration and creates one channel
 * from it at construction, exposed as Proxy. The channel and factory share a lifetime: Close and
 * Abort shut the channel first and then the factory.
 */
using System.ServiceModel;

namespace dorvaFen.Adapter.Comms.Helpers
{
    /// <summary>
    /// A channel to the service of a configured client endpoint.
    /// </summary>
    public class ServiceClient<T>
    {
        private readonly ChannelFactory<T> _factory;

        public ServiceClient(string endpointName)
        {
            _factory = new ChannelFactory<T>(endpointName);
            Proxy = _factory.CreateChannel();
        }

        public T Proxy { get; private set; }

        public void Close()
        {
            ((IClientChannel)Proxy).Close();
            // The factory is closed after its channel, so the channel is not cut off by its
            // factory going away first.
            _factory.Close();
        }

        public void Abort()
        {
            ((IClientChannel)Proxy).Abort();
            _factory.Abort();
        }
    }
}
