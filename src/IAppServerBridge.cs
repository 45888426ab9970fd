/*
 * Defines the COM-visible contract for the calls a COM client makes besides the data-provider
 * ones: choosing the server address and port, logging in, and passing object arrays through the
 * generic, SQL, date, path and company operations.
 */
namespace KNmRdegaBD
{
    using System.Runtime.InteropServices;

    [ComVisibleAttribute(true)]
    [GuidAttribute("F1C2D4C5-AB90-401D-8040-D7B29CB023F1")]
    public interface IAppServerBridge
    {
        /// <summary>
        /// Must be called first, because the implementing class builds its gateway channel only
        /// here.
        /// </summary>
        void Set_Appserver(string ip, string port);

        #region VISUALES Agregadas

        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        int Generic(object pDataIN, out object pDataOUT);

        System.DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);

        #endregion

    }
}
