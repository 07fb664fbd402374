/*
 * Runs KNmRepSS the way a COM caller would, against the stub repository service, with a fresh
 * client and service host for each test on a loopback port chosen in the constructor. Most tests
 * log in first, because the service refuses every other call from a session that has not passed
 * ProgramLogin. Reiniciar drops the server side of the session so tests can check what the client
 * does after a lost connection: some calls are expected to reconnect and log in again, others to
 * report the inactivity message. Failures are expected as COMException, carrying the service's
 * fault or error text.
 */
namespace KNmRepSSBD.Tests
{
    using System;
    using System.Net;
    using System.Net.Sockets;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Dispatcher;
    using System.Threading;
    using Xunit;

    /// <summary>
    /// Usa KNmRepSS como lo hace un programa COM (Set_Appserver, ProgramLogin y las llamadas),
    /// contra el servicio de stubs/AppServer abierto por cada prueba en un puerto libre de loopback.
    /// </summary>
    public class KNmRepSSTests : IDisposable
    {
        /// <summary>
        /// Text the tests expect inside the COMException message when the session is lost or the
        /// reply comes too late.
        /// </summary>
        private const string Inactividad = "El tiempo de inactividad ha sido superado";
        private readonly int puerto;
        /// <summary>
        /// Not readonly because Reiniciar replaces it with a new host on the same port.
        /// </summary>
        private ServiceHost host;
        private readonly KNmRepSS repositorio = new KNmRepSS();

        public KNmRepSSTests()
        {
            // Binding to port 0 lets the system pick a free port, which is read back and released
            // so the service can listen there.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            this.puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            this.host = AppServer.RepositorioServicio.Abrir(this.puerto);
            // Must come before any call; LlamadaAntesDeSetAppserverEsCOMException checks a client
            // without it.
            this.repositorio.Set_Appserver("localhost", this.puerto.ToString());
        }

        public void Dispose()
        {
            // Abort tears the host down at once without a graceful close of open sessions; xUnit
            // calls this after every test.
            this.host.Abort();
        }

        private int Ingresar(string usuario, out object p_data_out, out string p_txtError)
        {
            // The stub service only checks that the first element, the user, is not empty; it
            // never reads the password.
            return this.repositorio.ProgramLogin(new object[] { usuario, "clave" }, out p_data_out, out p_txtError);
        }

        private void Ingresar()
        {
            object p_data_out;
            string p_txtError;
            Assert.Equal(0, this.Ingresar("ana", out p_data_out, out p_txtError));
        }

        /// <summary>
        /// Detiene el servicio y lo abre de nuevo en el mismo puerto: la sesion del canal se pierde.
        /// </summary>
        private void Reiniciar()
        {
            // Closing the host ends the per-session service instance, so the stored user is lost
            // while the client still holds its old channel.
            this.host.Close();
            this.host = AppServer.RepositorioServicio.Abrir(this.puerto);
        }

        private object Llamar(string metodo)
        {
            // For AS_GetRecords the service joins CommandText and the sent Params into owner, so
            // "select" and "" give "select|".
            object pDataOUT, owner = null, parametros = "";
            string pStError;
            int recs;
            switch (metodo)
            {
                case "AS_ApplyUpdates":
                    return this.repositorio.AS_ApplyUpdates("clientes", new byte[] { 1 }, 0, out recs, ref owner);
                case "AS_GetRecords":
                    this.repositorio.AS_GetRecords("clientes", -1, out recs, 0, "select", ref parametros, ref owner);
                    // Returns the joined text rather than the records, so the theory can compare a
                    // fixed value.
                    return owner;
                case "EjecutarSQL":
                    return this.repositorio.EjecutarSQL(new object[] { "select 1" }, out pDataOUT, out pStError);
                case "Generic":
                    return this.repositorio.Generic(new object[] { "a" }, out pDataOUT);
                default:
                    return this.repositorio.BuscarFechaServidor();
            }
        }

        [Fact]
        public void LlamadaAntesDeSetAppserverEsCOMException()
        {
            Assert.Throws<COMException>(() => new KNmRepSS().BuscarFechaServidor());
        }

        [Fact]
        public void ProgramLoginAceptaUsuarioYRechazaUsuarioVacio()
        {
            object p_data_out;
            string p_txtError;
            // An empty user makes the service return 1 with its error text, without throwing.
            Assert.Equal(1, this.Ingresar("", out p_data_out, out p_txtError));
            Assert.Equal("Usuario no valido", p_txtError);

            Assert.Equal(0, this.Ingresar("ana", out p_data_out, out p_txtError));
            // The service echoes the accepted user as the only output element.
            Assert.Equal(new object[] { "ana" }, (object[])p_data_out);
            Assert.Equal("", p_txtError);
        }

        [Fact]
        public void LlamadaSinLoginEsCOMExceptionConElMensajeDelServicio()
        {
            COMException ex = Assert.Throws<COMException>(() => this.repositorio.BuscarFechaServidor());
            // The service's FaultException text is expected to reach the COMException message.
            Assert.Contains("Debe ingresar con ProgramLogin", ex.Message);
        }

        [Fact]
        public void BuscarFechaServidor()
        {
            this.Ingresar();
            // Server and test run on one machine, so a one-minute window on each side is enough.
            Assert.InRange(this.repositorio.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void GenericEnviaDBNullComoTextoVacio()
        {
            this.Ingresar();
            object pDataOUT;
            // The service returns the array length and echoes the array, so the result is 2 and
            // the same two values come back.
            Assert.Equal(2, this.repositorio.Generic(new object[] { "a", 7 }, out pDataOUT));
            Assert.Equal(new object[] { "a", 7 }, (object[])pDataOUT);
            // DBNull is expected to arrive as a one-element array holding "", which the echo turns
            // into 1 and {""}.
            Assert.Equal(1, this.repositorio.Generic(DBNull.Value, out pDataOUT));
            Assert.Equal(new object[] { "" }, (object[])pDataOUT);
        }

        [Fact]
        public void SalidasEmpresaRMTYPathsDeProgramas()
        {
            this.Ingresar();
            this.repositorio.ActualizarSalidas("NM001");
            this.repositorio.AsignaEmpresa(new object[] { "01" });
            // GenerarRMT returns the number of elements sent.
            Assert.Equal(2, this.repositorio.GenerarRMT(new object[] { "01", "2026" }));
            object pDataOUT;
            // The service joins each program with params, user type and user by spaces: NM001, -p,
            // A and ana give "NM001 -p A ana".
            this.repositorio.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "-p", "A", "ana", out pDataOUT);
            Assert.Equal(new object[] { "NM001 -p A ana", "NM002 -p A ana" }, (object[])pDataOUT);
        }

        [Fact]
        public void EjecutarSQLAceptaTextoYDevuelveElErrorDeTextoVacio()
        {
            this.Ingresar();
            object pDataOUT;
            string pStError;
            Assert.Equal(0, this.repositorio.EjecutarSQL(new object[] { "select 1" }, out pDataOUT, out pStError));
            Assert.Equal(new object[] { "select 1" }, (object[])pDataOUT);
            // Empty SQL text is rejected with result 1 and the service's message, not with an
            // exception.
            Assert.Equal(1, this.repositorio.EjecutarSQL(new object[] { "" }, out pDataOUT, out pStError));
            Assert.Equal("El texto SQL esta vacio", pStError);
        }

        [Fact]
        public void ApplyUpdatesGuardaElDeltaQueLeenGetRecordsYGetProviderNames()
        {
            this.Ingresar();
            object owner = null, parametros = DBNull.Value;
            int errores, recs;
            // The service stores the delta under clientes and returns null; the client is expected
            // to hand that back as DBNull.
            Assert.Equal(DBNull.Value, this.repositorio.AS_ApplyUpdates("clientes", new byte[] { 1, 2 }, 0, out errores, ref owner));
            Assert.Equal(0, errores);

            // The stored bytes come back with RecsOut 1, and the Params sent turn into empty text,
            // so owner becomes "select|".
            Assert.Equal(new byte[] { 1, 2 }, this.repositorio.AS_GetRecords("clientes", -1, out recs, 0, "select", ref parametros, ref owner));
            Assert.Equal(1, recs);
            Assert.Equal("select|", owner);
            // With only one provider stored, the semicolon-joined list is just clientes.
            Assert.Equal("clientes", this.repositorio.AS_GetProviderNames());
        }

        [Fact]
        public void ApplyUpdatesVencidoNoReenviaElDelta()
        {
            // Next, the inspector delays every reply by 2 s, and the object in the private field
            // com, cast to IContextChannel, gets a 1 s operation timeout.
            this.Ingresar();
            ((ChannelDispatcher)this.host.ChannelDispatchers[0]).Endpoints[0].DispatchRuntime.MessageInspectors.Add(new RespuestaTardia());
            ((IContextChannel)typeof(KNmRepSS).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this.repositorio)).OperationTimeout = TimeSpan.FromSeconds(1);
            // The service has already stored the delta when the client gives up; the timeout is
            // expected as COMException with the inactivity text.
            COMException ex = Assert.Throws<COMException>(() => this.Llamar("AS_ApplyUpdates"));
            Assert.Contains(Inactividad, ex.Message);
        }

        /// <summary>
        /// El servicio ya atendio la llamada, pero su respuesta llega despues del tiempo del cliente.
        /// </summary>
        private class RespuestaTardia : IDispatchMessageInspector
        {
            public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
            {
                // No correlation state is needed, and the request passes through unchanged.
                return null;
            }

            public void BeforeSendReply(ref Message reply, object correlationState)
            {
                // Waits after the operation has run but before the reply is sent, longer than the
                // 1 s timeout the test sets.
                Thread.Sleep(2000);
            }
        }

        [Fact]
        public void GetRecordsEnvuelveParamsYCommandTextNuloYLimpiaParams()
        {
            this.Ingresar();
            object owner = null, parametros = 5;
            int recs;
            // Nothing is stored under vacio, so the result is null and RecsOut is 0; a null
            // CommandText joins as empty, so Params 5 give owner "|5".
            Assert.Null(this.repositorio.AS_GetRecords("vacio", -1, out recs, 0, null, ref parametros, ref owner));
            Assert.Equal(0, recs);
            Assert.Equal("|5", owner);
            // After the call the client is expected to leave Params as empty text rather than the
            // 5 passed in.
            Assert.Equal("", parametros);
        }

        [Fact]
        public void DataRequestGetParamsRowRequestYExecute()
        {
            this.Ingresar();
            object owner = null, parametros = "";
            // The service returns Data.Length, so DBNull is expected to arrive as a one-element
            // array, and two elements give 2.
            Assert.Equal(1, this.repositorio.AS_DataRequest("clientes", DBNull.Value));
            Assert.Equal(2, this.repositorio.AS_DataRequest("clientes", new object[] { "a", "b" }));
            // GetParams echoes the provider name, RowRequest echoes the row, and Execute copies
            // CommandText into OwnerData.
            Assert.Equal("clientes", this.repositorio.AS_GetParams("clientes", ref owner));
            Assert.Equal("fila", this.repositorio.AS_RowRequest("clientes", "fila", 0, ref owner));
            this.repositorio.AS_Execute("clientes", "delete", ref parametros, ref owner);
            Assert.Equal("delete", owner);
        }

        [Theory]
        [InlineData("AS_GetRecords", "select|")]
        [InlineData("EjecutarSQL", 0)]
        public void ReconectaYReingresaTrasPerderLaConexion(string metodo, object esperado)
        {
            this.Ingresar();
            this.Reiniciar();
            // The service has lost the login, so success means the client is expected to reconnect
            // and log in again before retrying: AS_GetRecords then yields "select|" and
            // EjecutarSQL yields 0.
            Assert.Equal(esperado, this.Llamar(metodo));
        }

        [Theory]
        [InlineData("Generic")]
        [InlineData("BuscarFechaServidor")]
        public void SinReconexionLaConexionPerdidaEsElMensajeDeInactividad(string metodo)
        {
            this.Ingresar();
            this.Reiniciar();
            // For these calls the client is expected not to retry and to report the lost session
            // with the inactivity text.
            COMException ex = Assert.Throws<COMException>(() => this.Llamar(metodo));
            Assert.Contains(Inactividad, ex.Message);
        }

        [Fact]
        public void ReingresoRechazadoEsCOMExceptionConElErrorDelServicio()
        {
            object p_data_out;
            string p_txtError;
            Assert.Equal(1, this.Ingresar("", out p_data_out, out p_txtError));
            this.Reiniciar();
            // After a rejected login and a restart, the new login attempted on retry is expected
            // to fail the same way, and its error text becomes the whole COMException message.
            COMException ex = Assert.Throws<COMException>(() => this.Llamar("AS_GetRecords"));
            Assert.Equal("Usuario no valido", ex.Message);
        }

        [Fact]
        public void DisposeCierraElCanal()
        {
            this.Ingresar();
            this.repositorio.Dispose();
            // Once Dispose has closed the channel, any further call is expected to fail as
            // COMException.
            Assert.Throws<COMException>(() => this.repositorio.BuscarFechaServidor());
        }
    }
}
