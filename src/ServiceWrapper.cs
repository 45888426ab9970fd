namespace KactusDiscovery
{
    using System.ServiceModel;

    /// <summary>
    /// Opens a session channel of contract T to the gateway service at
    /// net.tcp://ip:port/ServicePath.
    /// </summary>
    public class ServiceWrapper<T>
    {
        /// <summary>
        /// Path under which the application server hosts the gateway service.
        /// </summary>
        public const string ServicePath = "KNmRdegaWCF";

        public ServiceWrapper(string ip, string port)
        {
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + ip + ":" + port + "/" + ServicePath));
            Channel = factory.CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
