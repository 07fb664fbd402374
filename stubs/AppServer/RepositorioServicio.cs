// Stand-in for the repository application server, which can't be had here: it answers the
// contract IKNmRepSSWCF over net.tcp from each call's own input, with no database behind it.
// Values in object places stay scalars, strings or byte arrays (see the README, Mono).
namespace AppServer
{
    using System;
    using System.Collections.Generic;
    using System.ServiceModel;
    using System.Threading;
    using KNmRepSSBD.ServiceReference;

    /// <summary>
    /// Servicio de repositorio de prueba: una instancia por sesion de cliente.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class RepositorioServicio : IKNmRepSSWCF
    {
        /// <summary>
        /// Usuario aceptado por ProgramLogin; null mientras la sesion no ha ingresado.
        /// </summary>
        private string usuario;
        /// <summary>
        /// Empresa asignada por AsignaEmpresa.
        /// </summary>
        private object empresa;
        /// <summary>
        /// Datos guardados por AS_ApplyUpdates, por nombre de proveedor.
        /// </summary>
        private readonly Dictionary<string, object> proveedores = new Dictionary<string, object>();

        /// <summary>
        /// Abre el servicio en net.tcp://localhost:{puerto}/IKNmRepSSWCF
        /// </summary>
        public static ServiceHost Abrir(int puerto)
        {
            ServiceHost host = new ServiceHost(typeof(RepositorioServicio));
            host.AddServiceEndpoint(typeof(IKNmRepSSWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + puerto + "/IKNmRepSSWCF");
            host.Open();
            return host;
        }//Abrir

        public static void Main(string[] args)
        {
            ServiceHost host = Abrir(int.Parse(args[0]));
            Console.WriteLine("Escuchando en " + host.Description.Endpoints[0].Address + " (Ctrl+C para terminar)");
            Thread.Sleep(Timeout.Infinite);
        }//Main

        private void ExigirLogin()
        {
            if (this.usuario == null)
                throw new FaultException("Debe ingresar con ProgramLogin antes de usar el servicio");
        }//ExigirLogin

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = null;
            if (pDataIN == null || pDataIN.Length == 0 || string.IsNullOrEmpty(Convert.ToString(pDataIN[0])))
            {
                pStError = "Usuario no valido";
                return 1;
            }
            this.usuario = Convert.ToString(pDataIN[0]);
            pDataOUT = new object[] { this.usuario };
            pStError = "";
            return 0;
        }//ProgramLogin

        public DateTime BuscarFechaServidor()
        {
            this.ExigirLogin();
            return DateTime.Now;
        }//BuscarFechaServidor

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            this.ExigirLogin();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }//Generic

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            this.ExigirLogin();
            pDataOUT = null;
            if (string.IsNullOrEmpty(Convert.ToString(pDataIN[0])))
            {
                pStError = "El texto SQL esta vacio";
                return 1;
            }
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }//EjecutarSQL

        public void ActualizarSalidas(string pStCodProg)
        {
            this.ExigirLogin();
            Console.WriteLine("ActualizarSalidas " + pStCodProg);
        }//ActualizarSalidas

        public void AsignaEmpresa(object[] pDataIN)
        {
            this.ExigirLogin();
            this.empresa = pDataIN[0];
            Console.WriteLine("AsignaEmpresa " + string.Join(" ", pDataIN));
        }//AsignaEmpresa

        public int GenerarRMT(object[] pDataIN)
        {
            this.ExigirLogin();
            Console.WriteLine("GenerarRMT " + string.Join(" ", pDataIN));
            return pDataIN.Length;
        }//GenerarRMT

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            this.ExigirLogin();
            pDataOUT = new object[pArrPrograma.Length];
            for (int i = 0; i < pArrPrograma.Length; i++)
                pDataOUT[i] = string.Join(" ", pArrPrograma[i], pStParams, pStTipUsua, pStCodUsua);
        }//BuscarPathProgramaArreglo

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            this.ExigirLogin();
            this.proveedores[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }//AS_ApplyUpdates

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            this.ExigirLogin();
            object datos;
            this.proveedores.TryGetValue(ProviderName, out datos);
            RecsOut = datos == null ? 0 : 1;
            List<object> partes = new List<object> { CommandText };
            partes.AddRange(Params);
            OwnerData = string.Join("|", partes);
            return datos;
        }//AS_GetRecords

        public object AS_GetProviderNames()
        {
            this.ExigirLogin();
            return string.Join(";", this.proveedores.Keys);
        }//AS_GetProviderNames

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            this.ExigirLogin();
            return Data.Length;
        }//AS_DataRequest

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            this.ExigirLogin();
            return ProviderName;
        }//AS_GetParams

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            this.ExigirLogin();
            return Row;
        }//AS_RowRequest

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            this.ExigirLogin();
            OwnerData = CommandText;
        }//AS_Execute
    }//RepositorioServicio
}
