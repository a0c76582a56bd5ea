/*
 * Declares the COM-visible contract, under a fixed interface GUID, that KNmCarno implements:
 * Set_Appserver sets up the server channel, and the other methods forward to the remote service
 * with signatures matching the service contract.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmCarnoBD
{
    [ComVisible(true)]
    [Guid("96A9FA78-CE74-465C-AF3E-229A17A1F24C")]
    public interface IKNmCarno
    {
        #region Metodos Principales
        /// <summary>
        /// Must be called before any other member, because it creates the channel that every other
        /// method uses.
        /// </summary>
        void Set_Appserver(string valueA, string valueB);
        #endregion

        #region Metodos WCF
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        #endregion
    }
}
