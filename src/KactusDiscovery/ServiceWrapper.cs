using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens a channel of contract T to the app server at net.tcp://{valueA}:{valueB}/{name of T},
    /// valueA being the server's host name and valueB its TCP port; the factory is released when the channel closes.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name));
            Channel = factory.CreateChannel();
            ((ICommunicationObject)Channel).Closed += delegate { factory.Abort(); };
        }
    }
}
