namespace KactusDiscovery
{
    using System.ServiceModel;

    /// <summary>
    /// Crea el canal WCF hacia el servidor de aplicaciones: net.tcp, sin seguridad, en la
    /// direccion net.tcp://{servidor}:{puerto}/{nombre del contrato}.
    /// </summary>
    /// <typeparam name="T">Contrato del servicio</typeparam>
    public class ServiceWrapper<T>
    {
        /// <summary>
        /// ServiceWrapper
        /// </summary>
        /// <param name="pStServidor">Nombre del servidor de aplicaciones</param>
        /// <param name="pStPuerto">Puerto del servidor de aplicaciones</param>
        public ServiceWrapper(string pStServidor, string pStPuerto)
        {
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            EndpointAddress direccion = new EndpointAddress("net.tcp://" + pStServidor + ":" + pStPuerto + "/" + typeof(T).Name);
            this.Channel = new ChannelFactory<T>(binding, direccion).CreateChannel();
        }//ServiceWrapper

        /// <summary>
        /// Canal creado por la fabrica; tambien implementa IClientChannel.
        /// </summary>
        public T Channel { get; private set; }
    }//ServiceWrapper
}
