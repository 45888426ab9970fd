/*
 * Bridges COM clients to a sessioned WCF gateway. Each public method unpacks its COM arguments,
 * often casting them to object arrays, forwards them over the shared channel in com, and turns
 * most failures into a COMException. Set_Appserver must run first to build the channel.
 * ProgramLogin stores its input in g_data_in, so InicializaServer can later rebuild the channel
 * from g_ip and g_port and repeat that login. Some provider reads resend once after such a
 * reconnect; the writes only reconnect, and the rest just report the fixed inactivity text.
 */
#pragma warning disable 1591

namespace KNmRdegaBD
{
    using System;
    using System.Timers;
    using System.Runtime.InteropServices;
    using System.ServiceModel;
    using KactusDiscovery;

    /// <summary>
    /// AutoDual exposes the members as a dual interface for both early- and late-bound COM clients,
    /// and the ProgId lets scripts create the object by name.
    /// </summary>
    [ComVisibleAttribute(true)]
    [Guid("0A15E76A-2A3C-4F6E-9E65-4F48AF4D084D")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KNmRdegaBD.KNmRdega")]
    public class KNmRdega : IAppServerBridge, Midas.IAppServer, IDisposable
    {
        #region AppServer
        /// <summary>
        /// Null until Set_Appserver runs; each later call to it, including reconnects from
        /// InicializaServer, aborts the current channel and replaces it.
        /// </summary>
        private ServiceReference.IGatewayService com;
        /// <summary>
        /// Last login input, kept by ProgramLogin so a reconnect can log in again with the same
        /// data.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Written only as the out target of the relogin in InicializaServer.
        /// </summary>
        private object g_data_out;
        /// <summary>
        /// Error text from that relogin, used as the COMException message when the relogin returns
        /// 1.
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// Address and port from the last Set_Appserver call, reused when the channel is rebuilt.
        /// </summary>
        private string g_ip;
        private string g_port;
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                // A communication or timeout failure rebuilds the channel and logs in again, but the
                // delta is not sent again, since the server may have applied it already.
                object obj = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result goes back to COM as DBNull.Value, which a COM client receives as a
                // null variant rather than a missing object.
                if (obj == null)
                {
                    return (DBNull.Value);
                }
                return (obj);
            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so this catch must come
                // before that one; otherwise a server-side fault would trigger a needless
                // reconnect.
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                // Message is the fixed inactivity text, so the caller sees the exception type name
                // followed by a request to log in again, not the underlying error.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, Int32 Count, out Int32 RecsOut, Int32 Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null command text is sent as an empty string.
            if (CommandText == null)
            {
                CommandText = "";
            }
            // A COM null parameter becomes an empty string, which the next step wraps in a
            // one-element array.
            if (Params is System.DBNull)
            {
                Params = "";
            }
            object[] alParamsAux;
            // The gateway takes an object array, so a single value is wrapped; for example Params
            // = 5 is sent as { 5 }, and DBNull is sent as { "" }.
            if (Params is object[])
            {
                alParamsAux = (object[])Params;
            }
            else
            {
                alParamsAux = new object[1];
                alParamsAux[0] = Params;
            }
            object obj;
            try
            {
                obj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref alParamsAux, ref OwnerData);
                // Values the server hands back through alParamsAux are not copied out; the
                // caller's Params is set to an empty string after every successful read.
                Params = "";
                return (obj);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // After the reconnect and relogin, the same prepared arguments are sent once more;
                // if the relogin or this retry fails, that exception propagates as it is.
                InicializaServer();
                obj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref alParamsAux, ref OwnerData);
                Params = "";
                return (obj);
            }
            catch (TimeoutException ex)
            {
                // Here a timeout gets the same reconnect and retry as a communication failure,
                // unlike the other provider reads.
                InicializaServer();
                obj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref alParamsAux, ref OwnerData);
                Params = "";
                return (obj);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] alParamsAux;
            // DBNull becomes a one-element array holding an empty string; any other value must
            // already be an object array, and this cast runs before the try, so a wrong type is
            // not wrapped in a COMException.
            if (Data is System.DBNull)
            {
                alParamsAux = new object[1];
                alParamsAux[0] = "";
            }
            else
            {
                alParamsAux = (object[])Data;
            }
            try
            {
                return (com.AS_DataRequest(ProviderName, alParamsAux));
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Only a communication failure causes the reconnect and single retry; a timeout is
                // reported with the inactivity text.
                InicializaServer();
                return (com.AS_DataRequest(ProviderName, alParamsAux));
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Same rule as AS_DataRequest: one reconnect and retry on a communication failure
                // only.
                InicializaServer();
                return (com.AS_GetProviderNames());
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // The retry reuses the caller's OwnerData reference.
                InicializaServer();
                return (com.AS_GetParams(ProviderName, ref OwnerData));
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, Int32 RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                // Reconnects and resends the same row request once; a failure of the retry is not
                // wrapped.
                return (com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData));
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Unlike the reads, a communication failure here neither reconnects nor retries,
                // and the error's own message is passed on instead of the inactivity text.
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion

        #region Propiedades Adicionales de la Clase
        /// <summary>
        /// Spanish text saying the inactivity time was exceeded and asking the user to log in
        /// again; it follows the exception type name on communication and timeout failures.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        #endregion

        #region Constructor

        /// <summary>
        /// COM activation needs a public parameterless constructor; no channel exists yet, so a
        /// gateway call made before Set_Appserver ends in a COMException that wraps a
        /// NullReferenceException.
        /// </summary>
        public KNmRdega()
        {
            
        }

        /// <summary>
        /// Rebuilds the channel from the stored address and replays the last login. Only a result
        /// of 1 counts as failure and is thrown with the server's text; any other result, including
        /// the 0 that ProgramLogin returns after its own communication failure, lets the caller
        /// continue.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_ip, g_port);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        // Esta es la función definida desde el cliente para asignarle el IP del Servidor y el Puerto de conexión para consumir el servicio WCF
        public void Set_Appserver(string ip, string port)
        {
            // The address is stored before the channel is built so a later reconnect uses the same
            // endpoint.
            g_ip = ip;
            g_port = port;
            // The old channel is aborted, since Close on a faulted or unreachable one throws.
            if (com != null)
            {
                ((IClientChannel)com).Abort();
            }
            // ServiceWrapper supplies the typed channel for this address and port.
            com = new ServiceWrapper<KNmRdegaBD.ServiceReference.IGatewayService>(ip, port).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        #endregion

        #region Funciones VISUAL Adicionales

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast and the call, so a later reconnect can replay this login
                // even if this attempt fails.
                g_data_in = p_data_in;
                // The input must be an object array; any other type throws InvalidCastException,
                // which the last catch reports as a COMException.
                object[] vdata_in = (object[])p_data_in;
                object[] vdata_out;
                int verr = com.ProgramLogin(vdata_in, out vdata_out, out p_txtError);
                p_data_out = vdata_out;
                return verr;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Communication failures and timeouts are not thrown here: p_data_out becomes the
                // boxed integer 0, p_txtError gets the exception text, and 0 is returned, which
                // InicializaServer does not treat as failure.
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
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] vstrDataIN;
            // DBNull becomes a one-element array holding an empty string; other values must be
            // object arrays, and this cast runs outside the try.
            if (pDataIN is System.DBNull)
            {
                vstrDataIN = new object[1];
                vstrDataIN[0] = "";
            }
            else
            {
                vstrDataIN = (object[])pDataIN;
            }
            try
            {
                object[] vstrDataOUT;
                int verr = com.Generic(vstrDataIN, out vstrDataOUT);
                pDataOUT = vstrDataOUT;
                return verr;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // No reconnect in this region except in EjecutarSQL: the channel is left as it is
                // and the failure is reported with the inactivity text.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Error texts from here on put two spaces between the exception type name and the
                // message.
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so a wrong argument type comes back as a
                // COMException that starts with the InvalidCastException type name.
                object[] vstrDataIN = (object[])pArrPrograma;
                object[] vstrDataOUT;
                com.BuscarPathProgramaArreglo(vstrDataIN, pStParams, pStTipUsua, pStCodUsua, out vstrDataOUT);
                // Assigned only when the call succeeds, since every failure path throws.
                pDataOUT = vstrDataOUT;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] vstrDataIN = (object[])pDataIN;
                // The server's integer result is returned unchanged.
                return com.GenerarRMT(vstrDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] vstrDataIN = (object[])pDataIN;
                // Sends the array and returns nothing; any failure is thrown as a COMException
                // without a reconnect.
                com.AsignaEmpresa(vstrDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] vstrDataIN = (object[])pDataIN;
                object[] vstrDataOUT;
                // pStError and the result code come straight from the server, with no check here.
                int vstrErr = com.EjecutarSQL(vstrDataIN, out vstrDataOUT, out pStError);
                pDataOUT = vstrDataOUT;
                return vstrErr;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // The channel is rebuilt and the login repeated, but the statement is not sent
                // again, since it may have run on the server before the failure.
                InicializaServer();
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                // A timeout gets the same rebuild and relogin; if that relogin returns 1, its
                // COMException replaces the inactivity message.
                InicializaServer();
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        #endregion

        #region Implementation of IDisposable

        public void Dispose()
        {
            if (com != null)
            {
                // A channel that is not faulted is closed rather than aborted, letting the
                // required session end normally on the server.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }
        }

        #endregion

    }
}
