/*
 * COM-visible contract that KGnUTLAP implements by forwarding each call over a WCF channel;
 * Set_Appserver must run first, since it creates that channel.
 */
using System;
using System.Runtime.InteropServices;

namespace KGnUTLAPBD
{
    [ComVisible(true)]
    [Guid("AFACB002-4E54-425A-B99B-F076403EA61F")]
    public interface IKGnUTLAP
    {
        void Set_Appserver(string pStHost, string pStPuerto);
        /// <summary>
        /// A result of 1 signals failure; KGnUTLAP keeps p_data_in to repeat this login when
        /// reconnecting.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);

    }
}
