/*
 * Exposes a remote repository service to COM clients by forwarding each call to a WCF channel and
 * turning service errors into COMException. Set_Appserver must run first, because it builds the
 * channel in com and records the server and port. ProgramLogin should follow, because the input it
 * stores in g_data_in is what InicializaServer replays to log in again after rebuilding a lost
 * channel. AS_ApplyUpdates, AS_GetRecords, AS_DataRequest, AS_GetProviderNames, AS_GetParams,
 * AS_RowRequest and EjecutarSQL reconnect and retry once after a CommunicationException. The other
 * operations only report the failure. Dispose closes the channel, or aborts it if it has faulted.
 */
#pragma warning disable 1591

namespace KNmRepSSBD
{
    using System;
    using System.Runtime.InteropServices;
    using System.ServiceModel;
using KactusDiscovery;


    
    /// <summary>
    /// Clase Utilizada para invocar los métodos del Servicio Kactus de Repositorio.
    /// Si detecta que se cayo el APPServer reinicializa la conexion y vuelve a ingresar para poder continuar.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KNmRepSSBD.KNmRepSS")]
    [ComVisible(true), Guid("F45ED8CF-7252-459B-995B-0CA3BD1A750A")]
    public class KNmRepSS : IKNmRepSS, Midas.IAppServer, IDisposable
    {
        #region Variables Globales

        /// <summary>
        /// Appended to the exception's full type name when a timeout or lost connection is
        /// reported. The AS_ methods and Generic join them with no separator, for example
        /// "System.TimeoutException" followed directly by the text. The other operations put two
        /// spaces between them.
        /// </summary>
        private const string MensajeInactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Null until Set_Appserver runs, so any call before then fails with a
        /// NullReferenceException, which the general catch wraps in a COMException. It is replaced
        /// on every reconnect. Casting it to IClientChannel in InicializaServer and Dispose works
        /// because WCF channel proxies implement that interface.
        /// </summary>
        private ServiceReference.IKNmRepSSWCF com;
        /// <summary>
        /// The input of the most recent ProgramLogin call, kept so that InicializaServer can repeat
        /// the same login on a new channel. If ProgramLogin was never called, the re-login sends
        /// null.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// These two fields receive the output of the automatic re-login in InicializaServer and
        /// are not read anywhere else.
        /// </summary>
        private object g_data_out;
        /// <summary>
        /// When the automatic re-login fails, this text becomes the message of the COMException
        /// that InicializaServer throws.
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// Kept by Set_Appserver so that InicializaServer can rebuild the channel for the same
        /// endpoint without the caller supplying it again.
        /// </summary>
        private string g_servidor;
        private string g_puerto;


        #endregion

        #region Metodos APPServer

        /// <summary>
        /// IAppServerAS_ApplyUpDate
        /// </summary>
        /// <param name="ProviderName">System.String</param>
        /// <param name="Delta">System.Object</param>
        /// <param name="MaxErrors">System.Int32</param>
        /// <param name="ErrorCount">System.Int32(out)</param>
        /// <param name="OwnerData">Object(ref)</param>
        /// <returns>Object</returns>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // Faults raised by the service reach COM with only their message, while a
            // communication failure triggers one reconnect, re-login and retry. A timeout is
            // reported as the inactivity message, as the service may already have applied the
            // delta. A failure during the retry is not caught here and reaches the caller as it is.
            try
            {
                object pdataout = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, so the COM caller receives a Null variant
                // rather than an Empty one.
                if (pdataout == null)
                    return System.DBNull.Value;
                return pdataout;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                // The retry runs on the channel that InicializaServer just rebuilt and logged into
                // again. ErrorCount and OwnerData receive the values from this second call.
                object pdataout = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (pdataout == null)
                    return System.DBNull.Value;
                return pdataout;
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
            finally
            {
            }
        }//AS_ApplyUpdates

        /// <summary>
        /// IAppServerAS_GetRecords
        /// </summary>
        /// <param name="ProviderName">System.String</param>
        /// <param name="Count">System.Int32</param>
        /// <param name="RecsOut">System.Int32</param>
        /// <param name="Options">System.Int32</param>
        /// <param name="CommandText">System.String</param>
        /// <param name="Params">System.Object</param>
        /// <param name="OwnerData">System.Object</param>
        /// <returns>Object</returns>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref  object OwnerData)
        {
            // A null command text is sent as an empty string.
            if (CommandText == null)
                CommandText = "";

            // A DBNull parameter becomes "" here, and the block below then wraps it, so the
            // service receives the one-element array {""}.
            if (Params is DBNull)
                Params = "";

            object[] pParams;
            // An object[] is passed through as it is. Any other value is wrapped in a one-element
            // array, for example 5 becomes {5}, because the contract takes Params as object[] by
            // reference.
            if (Params is object[] && !(Params is DBNull))
                pParams = (object[])Params;
            else
            {
                pParams = new object[1];
                pParams[0] = Params;
            }
            try
            {
                // Any changes the service makes to pParams by reference are not copied back to the
                // caller.
                object pdataout = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pParams, ref OwnerData);
                // After a successful call the caller's Params is always reset to "", whatever was
                // passed in.
                Params = "";
                return pdataout;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                // The retry reuses the pParams array built before the first attempt.
                object pdataout = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pParams, ref OwnerData);
                Params = "";
                return pdataout;
            }
            catch (TimeoutException)
            {
                // Unlike most of the other operations, a timeout here also triggers a reconnect
                // and one retry instead of the inactivity message.
                this.InicializaServer();
                object pdataout = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pParams, ref OwnerData);
                Params = "";
                return pdataout;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
            finally
            {
            }
        }//AS_GetRecords

        /// <summary>
        /// IAppServerAS_DataRequest
        /// </summary>
        /// <param name="ProviderName">System.String</param>
        /// <param name="Data">System.Object</param>
        /// <returns>Object</returns>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] parrData;
            // Data must be DBNull or an object[]. A null value passes through as a null array. Any
            // other type fails this cast before the try block, so the InvalidCastException reaches
            // the caller without being wrapped.
            if (!(Data is System.DBNull))
                parrData = (object[])Data;
            else
            {
                // DBNull is sent as the one-element array {""}.
                parrData = new object[1];
                parrData[0] = "";
            }
            try
            {
                return this.com.AS_DataRequest(ProviderName, parrData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                return this.com.AS_DataRequest(ProviderName, parrData);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
            finally
            {
            }
        }//AS_DataRequest

        /// <summary>
        /// Metodos que devuelve el nombre de los querys
        /// </summary>
        /// <returns></returns>
        public object AS_GetProviderNames()
        {
            try
            {
                // The result is returned as it is, with no mapping from null to DBNull, unlike
                // AS_ApplyUpdates.
                return this.com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                return this.com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }



        /// <summary>
        /// IAppServerAS_GetParams
        /// </summary>
        /// <param name="ProviderName">System.String</param>
        /// <param name="OwnerData">Object(ref)</param>
        /// <returns>Object</returns>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                // OwnerData is passed by reference, so the caller sees the value from the call
                // that succeeded, whether that was the first attempt or the retry.
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
            finally
            {
            }
        }//AS_GetParams

        /// <summary>
        /// IAppServerAS_RowRequest
        /// </summary>
        /// <param name="ProviderName">System.String</param>
        /// <param name="Row">System.Object</param>
        /// <param name="RequestType">System.Int32</param>
        /// <param name="OwnerData">Object(ref)</param>
        /// <returns>Object</returns>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {

            try
            {
                // Row is forwarded without conversion. It is sent as object, and the contract
                // declares object[] as a known type.
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
            finally
            {
            }
            
        }//AS_RowRequest

        /// <summary>
        /// IAppServerAS_Execute
        /// </summary>
        /// <param name="ProviderName">System.String</param>
        /// <param name="CommandText">System.String</param>
        /// <param name="Params">Object(ref)</param>
        /// <param name="OwnerData">Object(ref)</param>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                // A failed call is never retried here. Unlike the other AS_ methods, a
                // CommunicationException is reported as a COMException that carries only its own
                // message.
                this.com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
            finally
            {
            }
        }//AS_Execute

        #endregion

        #region Metodos

        /// <summary>
        /// IKNmRepSSProgramLogin
        /// </summary>
        /// <param name="p_data_in">System.Object</param>
        /// <param name="p_data_out">System.Object(out)</param>
        /// <param name="p_txtError">System.String(out)</param>
        /// <returns>Int32</returns>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The input is stored before the cast and the call, so a later reconnect replays
                // it even if this login fails.
                this.g_data_in = p_data_in;
                // The cast is inside the try block, so input that is not an object[] ends in the
                // general catch and comes back as a COMException with only the cast error's
                // message.
                object[] pData_IN = (object[])p_data_in;
                object[] pData_OUT;
                int resultado = this.com.ProgramLogin(pData_IN, out pData_OUT, out p_txtError);
                p_data_out = pData_OUT;
                return resultado;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // A connection failure or timeout does not throw. It returns 0, sets the error
                // text and puts the boxed integer 0 in p_data_out. InicializaServer treats an int
                // in p_data_out as the sign of a failed connection, since a successful login
                // yields an object[].
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }//ProgramLogin

        /// <summary>
        /// IKNmRepSSGeneric
        /// </summary>
        /// <param name="pDataIN">System.Object</param>
        /// <param name="pDataOUT">System.Object(out)</param>
        /// <returns>Int32</returns>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pDataIN_;
            // DBNull is sent as {""}. Any other value is cast to object[] before the try block, so
            // a mismatched type fails with an InvalidCastException that is not wrapped.
            if ((pDataIN is System.DBNull))
            {
                pDataIN_ = new object[1];
                pDataIN_[0] = "";
            }
            else
                pDataIN_ = (object[])pDataIN;


            try
            {
                object[] pDataOUT_;
                int resultado = this.com.Generic(pDataIN_, out pDataOUT_);
                pDataOUT = pDataOUT_;
                return resultado;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // No reconnect happens here. A lost connection is reported with the same
                // inactivity message as a timeout.
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
            finally
            {

            }
            
        }//Generic

        /// <summary>
        /// IKNmRepSSBuscarFechaServidor
        /// </summary>
        /// <returns></returns>
        public System.DateTime BuscarFechaServidor()
        {
            try
            {
                // Returns the server's DateTime. Failures are not retried, and each is reported as
                // a COMException whose type name and text are separated by two spaces.
                return this.com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
            finally
            {

            }
            
        }//BuscarFechaServidor

        /// <summary>
        /// IKNmRepSSActualizarSalidas
        /// </summary>
        /// <param name="pStCodProg">System.String</param>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                // Same error mapping as BuscarFechaServidor, with no reconnect.
                this.com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
            finally
            {

            }
        }//ActualizarSalidas

        /// <summary>
        /// IKNmRepSSBuscarPathProgramaArreglo
        /// </summary>
        /// <param name="pArrPrograma">System.Object</param>
        /// <param name="pStParams">System.String</param>
        /// <param name="pStTipUsua">System.String</param>
        /// <param name="pStCodUsua">System.String</param>
        /// <param name="pDataOUT">System.Object(out)</param>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] pDataOUT_;
                // The cast of pArrPrograma is inside the try block, so a value that is not an
                // object[] becomes a COMException through the general catch. The output array is
                // handed back to the COM caller as an object.
                this.com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out pDataOUT_);
                pDataOUT = pDataOUT_;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
            finally
            {

            }
        }//BuscarPathProgramaArreglo

        /// <summary>
        /// IKNmRepSSGenerarRMT
        /// </summary>
        /// <param name="pDataIN">System.Object</param>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // Returns the service's integer result directly. The input must be an object[],
                // otherwise the general catch reports the cast error.
                return this.com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
            finally
            {
            }
            
        }//GenerarRMT

        /// <summary>
        /// IKNmRepSSAsignaEmpresa
        /// </summary>
        /// <param name="pDataIN">System.Object</param>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // Same handling as GenerarRMT, but nothing is returned.
                this.com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
            finally
            {
            }
        }//AsignaEmpresa

        /// <summary>
        /// IKNmRepSSEjecutarSQL
        /// </summary>
        /// <param name="pDataIN">System.Object</param>
        /// <param name="pDataOUT">System.Object(out)</param>
        /// <param name="pStError">System.String(out)</param>
        /// <returns>Int32</returns>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                // pDataOUT and pStError are set only when a call completes. Every failure path
                // throws instead.
                object[] pDataIN_ = (object[])pDataIN;
                object[] pDataOUT_;
                int resultado = this.com.EjecutarSQL(pDataIN_, out pDataOUT_, out pStError);
                pDataOUT = pDataOUT_;
                return resultado;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
            	// Both a lost connection and a timeout rebuild the channel, log in again and retry
            	// once. The input is cast again because pDataIN_ exists only inside the try block.
            	this.InicializaServer();
				object[] pDataIN_ = (object[])pDataIN;
                object[] pDataOUT_;
                int resultado = this.com.EjecutarSQL(pDataIN_, out pDataOUT_, out pStError);
                pDataOUT = pDataOUT_;
                return resultado;
            }
            catch (System.TimeoutException)
            {
            	// A timeout gets the same reconnect and retry as a lost connection. A failure
            	// during this retry is not caught here and reaches the caller as it is.
            	this.InicializaServer();
				object[] pDataIN_ = (object[])pDataIN;
                object[] pDataOUT_;
                int resultado = this.com.EjecutarSQL(pDataIN_, out pDataOUT_, out pStError);
                pDataOUT = pDataOUT_;
                return resultado;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
            finally
            {
            }
        }//EjecutarSQL

        #endregion

        #region Metodos auxiliares

        /// <summary>
        /// Inicializa el servidor
        /// </summary>
        private void InicializaServer()
        {
            // Aborts the lost channel and rebuilds it from the last Set_Appserver values.
            ((IClientChannel)this.com).Abort();
            // ProgramLogin never calls InicializaServer, so a failure during the re-login cannot
            // start another reconnect. Each wrapper reconnects at most once per call.
            this.Set_Appserver(this.g_servidor, this.g_puerto);

            // The re-login runs through the public ProgramLogin, which returns 0 with p_data_out
            // = 0 on a connection failure. That, or a service result of 1, stops the retry,
            // raising a COMException that carries the error text.
            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1 || g_data_out is int)
                throw new COMException(g_Txterror);
        }//InicializaServer

        /// <summary>
        /// Set_Appserver
        /// </summary>
        /// <param name="pStServidor">System.String</param>
        /// <param name="pStPuerto">System.String</param>
        public void Set_Appserver(string pStServidor, string pStPuerto)
        {
            // Recorded before the channel is created, so a later reconnect targets the endpoint
            // given here.
            this.g_servidor = pStServidor;
            this.g_puerto = pStPuerto;

            // Only the wrapper's Channel is kept. When InicializaServer calls this method, it has
            // already aborted the previous channel.
            this.com = new ServiceWrapper<ServiceReference.IKNmRepSSWCF>(pStServidor, pStPuerto).Channel;
        }//Set_Appserver

        private void OnChannelFaulted(Object sender, EventArgs e)
        {
        }//OnChannelFaulted

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            // com is null if Set_Appserver was never called, in which case there is nothing to
            // release.
            if(this.com != null)
            {
                IClientChannel canal = (IClientChannel)this.com;
                // Closing a faulted WCF channel throws CommunicationObjectFaultedException, so a
                // faulted channel is aborted. A channel in any other state gets a graceful Close.
                if (canal.State == CommunicationState.Faulted)
                    canal.Abort();
                else
                    canal.Close();
            }
        }//Dispose

        #endregion

    }//KNmRepSS

}
#pragma warning restore 1591
