/*
 * Declares the COM-visible interface, with a fixed Guid, that the KCoRencu class implements for
 * COM clients. Its calls cover login, the server date, SQL execution and generic data exchange,
 * and they pass COM variants as object.
 */
using System;
using System.Runtime.InteropServices;

namespace KCoRencuBD
{
    [ComVisible(true)]
    [Guid("B951667B-9E13-4AD0-985F-A46E322692AF")]
    public interface IKCoRencu
    {
        void Set_Appserver(string valueA, string valueB);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object  pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError); 
    }
}
