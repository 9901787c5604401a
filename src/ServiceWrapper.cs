using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens the net.tcp channel to the application server's contract T.
    /// pStHost and pStPuerto are the values the client hands to Set_Appserver.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string pStHost, string pStPuerto)
        {
            var lObjFactory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + pStHost + ":" + pStPuerto + "/" + typeof(T).Name));
            Channel = lObjFactory.CreateChannel();
        }
    }
}
