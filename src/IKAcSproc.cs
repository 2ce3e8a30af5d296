using System;
using System.Runtime.InteropServices;

namespace KAcSprocBD
{
    /// <summary>
    /// Interfaz que contiene todos los métodos públicos para usar de la capa de base de datos
    /// </summary>
    [ComVisible(true)]
    [Guid("65E65257-4FE8-49DC-A7D5-23C00499D5DA")]
    public interface IKAcSproc
    {
        /// <summary>
        /// Must be called first; it sets the channel that every other method uses.
        /// </summary>
        void Set_Appserver( string host, string port);
        /// <summary>
        /// Must succeed before the data calls; a result of 1 means the login was refused.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(Object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        /// <summary>
        /// Returns the service result, with the error text in pStError.
        /// </summary>
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);

    }
}
