using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds a sessionful channel of contract T to the application server at
    /// net.tcp://{host}/{service}, where host may carry the port.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string host, string service)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + host + "/" + service));
            Channel = factory.CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
