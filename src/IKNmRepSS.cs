namespace KNmRepSSBD
{
    using System;
using System.Runtime.InteropServices;

    /// <summary>
    /// Early-bound COM interface implemented by KNmRepSS. The GUID and the member order form the
    /// binary contract for existing COM clients, so changing either breaks clients compiled against
    /// it. New members should be added at the end.
    /// </summary>
    [Guid("F3383B16-845B-4063-A6FA-BAA03935AED0"), ComVisible(true)]
        public interface IKNmRepSS
        {
            /// <summary>
            /// Set_Appserver
            /// </summary>
            /// <param name="pStServidor">System.String</param>
            /// <param name="pStPuerto">System.String</param>
            void Set_Appserver(string pStServidor, string pStPuerto);


            /// <summary>
            /// da la autorizacion para impreimir el reporte
            /// </summary>
            /// <param name="p_data_in"></param>
            /// <param name="p_data_out"></param>
            int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

            /// <summary>
            /// Function Generic
            /// </summary>
            /// <param name="pDataIN">System.Object</param>
            /// <param name="pDataOUT">System.Object(out)</param>
            /// <returns>Int32</returns>
            int Generic(object pDataIN, out object pDataOUT);

            /// <summary>
            /// Function BuscarFechaServidor
            /// </summary>
            /// <returns>DateTime</returns>
            DateTime BuscarFechaServidor();

            /// <summary>
            /// Function ActualizarSalidas
            /// </summary>
            /// <param name="pStCodProg">System.String</param>
            void ActualizarSalidas(string pStCodProg);

            /// <summary>
            /// Function BuscarPathProgramaArreglo
            /// </summary>
            /// <param name="pArrPrograma">System.Object</param>
            /// <param name="pStParams">System.String</param>
            /// <param name="pStTipUsua">System.String</param>
            /// <param name="pStCodUsua">System.String</param>
            /// <param name="pDataOUT">System.Object(out)</param>
            void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);        
          
            /// <summary>
            /// Function GenerarRMT
            /// </summary>
            /// <param name="pDataIN">System.Object</param>
            int GenerarRMT(object pDataIN);

            /// <summary>
            /// Function AsignaEmpresa
            /// </summary>
            /// <param name="pDataIN">System.Object</param>
            void AsignaEmpresa(object pDataIN);
        
            /// <summary>
            /// Function EjecutarSQL
            /// </summary>
            /// <param name="pDataIN">System.Object</param>
            /// <param name="pDataOUT">System.Object(out)</param>
            /// <param name="pStError">System.String(out)</param>
            /// <returns>Int32</returns>
            int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        }
}
