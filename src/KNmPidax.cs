/*
 * Exposes a COM-visible object that forwards each call from COM clients to a session-based WCF
 * service through one client channel held in com. On the way out it turns variant arguments into
 * object arrays; on the way back it turns WCF errors into COMException. Set_Appserver must run
 * first to build the channel, then ProgramLogin, whose input is remembered so InicializaServer can
 * rebuild the channel and log in again. Several methods catch CommunicationException or
 * TimeoutException, call InicializaServer and repeat the call once, while others only report the
 * failure. Dispose closes or aborts the current channel.
 */
using Midas;
using KactusDiscovery;
using System;
using System.Runtime.InteropServices;

namespace KNmPidaxBD
{
    /// <summary>
    /// COM interface the class exposes alongside IAppServer. Its fixed GUID identifies it to COM
    /// clients, so changing the GUID or reordering members breaks clients already bound to it.
    /// </summary>
    [Guid("5FB5C38E-6F44-4D76-8287-428FE86AD4FC")]
    [ComVisible(true)]
    public interface IKNmPidax
    {
        /// <summary>
        /// Must be called before any other member, because it creates the channel every call uses.
        /// The host and port are also kept for reconnects.
        /// </summary>
        void Set_Appserver(string host, string port);
        /// <summary>
        /// Returns the service's login result; the reply array comes back in p_data_out and the
        /// error text in p_txtError.
        /// </summary>
        int ProgramLogin([In] object p_data_in, out object p_data_out, out string p_txtError);
        int Generic([In] object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo([In] object pArrPrograma, string pStParams, string pStTipUsua,
                               string pStCodUsua, out object pDataOUT);
        int GenerarRMT([In] object pDataIN);
        void AsignaEmpresa([In] object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }


    /// <summary>
    /// COM clients create the object through this class GUID and ProgId. AutoDual also exposes a
    /// class interface with every public member, including the AS_ methods of IAppServer.
    /// </summary>
    [Guid("E255B533-6044-4750-914B-9302D8612BE4")]
    [ProgId("KNmPidaxBD.KNmPidax")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class KNmPidax : IKNmPidax, IAppServer, IDisposable
    {
        /// <summary>
        /// Client channel to the service. It is null until Set_Appserver runs and is replaced on
        /// every Set_Appserver call, including reconnects made by InicializaServer.
        /// </summary>
        KNmPidaxBD.ServiceReference.IKNmPidaxWCF com;

        /// <summary>
        /// Forwards the update delta. On a communication failure or timeout it reconnects through
        /// InicializaServer and sends the same delta once more. Exceptions from that second call
        /// are not caught here, so they reach the caller without being wrapped in COMException.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object retVal;
            try
            {
                retVal = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, so the COM caller receives a database-null
                // variant rather than an empty one.
                if (retVal == null)
                { return DBNull.Value; }
                else
                { return retVal; }
            }
            catch (System.ServiceModel.FaultException e)
            {
                // FaultException derives from CommunicationException, so this handler must stay
                // ahead of that one. A fault is an error the service itself reported: it is passed
                // on as its message, with no reconnect.
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                retVal = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (retVal == null)
                { return DBNull.Value; }
                else
                { return retVal; }
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                retVal = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (retVal == null)
                { return DBNull.Value; }
                else
                { return retVal; }
            }
        
            catch (Exception e)
            {
                // Any other exception is reported with its full type name placed directly before
                // the message, with no separator.
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {

            // A null command text is sent as an empty string.
            if (CommandText == null)
            {
                CommandText = "";
            }

            if (Params is System.DBNull)
            {
                Params = "";
            }

            object[] param;

            // Params always reaches the service as an object array: an array passes as is, and any
            // other value is wrapped in a one-element array. Example: DBNull first becomes "" and
            // then {""}, while 5 becomes {5}.
            if (Params is object[])
            {
                param = (object[])Params;
            }
            else
            {
                param = new object[1];

                param[0] = Params;
            }
            try
            {
                object retVal = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param, ref OwnerData);
                // Params is reset to an empty string on return, so values the service writes back
                // into param never reach the caller.
                Params = "";
                return retVal;
            }
            catch (System.ServiceModel.FaultException e)
            {
                 throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Reconnects and logs in again, then repeats the call with the same param array. A
                // failure here is not caught by this method.
                InicializaServer();
                object retVal = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param, ref OwnerData);
                Params = "";
                return retVal;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                object retVal = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param, ref OwnerData);
                Params = "";
                return retVal;
            }
            catch (Exception e)
            {
                 throw new COMException(e.GetType().FullName + e.Message);
            }



        }

        public object AS_DataRequest(string ProviderName, object Data)
        {

            object[] data;
            // DBNull becomes a one-element array holding an empty string. Anything else is cast to
            // object[] here, outside the try, so a non-array value raises InvalidCastException to
            // the caller unwrapped.
            if (!(Data is DBNull))
            {
                data = (object[])Data;
            }
            else
            {
                data = new object[1];
                data[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, data);
            }
            catch (System.ServiceModel.FaultException e)
            {
                 throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Only a communication failure reconnects and retries. A timeout is reported below
                // with InactivityMessage instead.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, data);
            }
            catch (System.TimeoutException te)
            {
                 // The type name and InactivityMessage are joined with no space between them.
                 throw new COMException(te.GetType().FullName + InactivityMessage);
            }
            catch (Exception e)
            {
                 throw new COMException(e.GetType().FullName + e.Message);
            }

        }

        public object AS_GetProviderNames()
        {
            
            try
            {
                return com.AS_GetProviderNames();

            }
            catch (System.ServiceModel.FaultException e)
            {
                 throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Same single reconnect and retry as AS_DataRequest. A second failure propagates
                // unwrapped.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + InactivityMessage);
            }
            catch (Exception e)
            {
                 throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {

            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // A reconnect resends ProviderName and the OwnerData value as it stands when the
                // first call failed.
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + InactivityMessage);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {

            try
            {
                // Row is passed through untouched, with no DBNull or array conversion, unlike
                // AS_DataRequest.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + InactivityMessage);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Unlike the other AS_ methods, no failure here reconnects. A communication failure is
        /// passed on with its own message, and a timeout with InactivityMessage.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
           
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                 throw new COMException(ce.Message);
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + InactivityMessage);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// Connection settings and the last login request and reply. InicializaServer reuses them
        /// to repeat Set_Appserver and ProgramLogin with the same values.
        /// </summary>
        string g_host;
        string g_port;
        /// <summary>
        /// Text appended to the exception type name when a call fails from a timeout or, in some
        /// methods, from a communication failure.
        /// </summary>
        private string InactivityMessage = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        object g_data_in;
        object g_data_out;
        string g_Txterror;

        public KNmPidax()
        {

        }

        /// <summary>
        /// Rebuilds the channel from the stored host and port and resends the last login input. The
        /// service contract requires a session, which is tied to a channel, so the new channel is
        /// logged in again. Only a login result of 1 raises a COMException carrying the service's
        /// error text. Any other result, including 0 from a failed connection, lets the caller go
        /// on to its retry. Set_Appserver and ProgramLogin must have run before, or the stored
        /// values are null.
        /// </summary>
        private void InicializaServer()
        {

            Set_Appserver(g_host, g_port);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            // Ends the previous channel and its server session before it is replaced.
            Dispose();

            // The channel is taken from a ServiceWrapper built with host and port. Dispose later
            // casts it to IClientChannel to close it.
            com = new ServiceWrapper<KNmPidaxBD.ServiceReference.IKNmPidaxWCF>(host, port).Channel;

          
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// A faulted channel is aborted, because Close on a faulted WCF channel throws; a channel
        /// in any other state is closed normally. Set_Appserver also calls this method, and com is
        /// not cleared, so it keeps pointing at the closed channel until the next Set_Appserver.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((System.ServiceModel.IClientChannel)com).State == System.ServiceModel.CommunicationState.Faulted)
                {
                    ((System.ServiceModel.IClientChannel)com).Abort();
                }
                else
                {
                    ((System.ServiceModel.IClientChannel)com).Close();
                }
            }
        }
        
        public int ProgramLogin([In] object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The input is stored before the cast, so a reconnect replays exactly what was
                // last passed here, even if that call failed.
                g_data_in = p_data_in;
                object[] val = (Object[])p_data_in;
                object[] dataOut;
                int retVal = com.ProgramLogin(val, out dataOut, out p_txtError);
                p_data_out = dataOut;
                return retVal;

            }
            catch (System.ServiceModel.FaultException e)
            {
                 throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                // Communication failures and timeouts are not thrown: the reply becomes 0, the
                // error text becomes the exception message, and the result is 0. InicializaServer
                // therefore does not treat them as a login failure.
                p_data_out = 0;
                p_txtError = ce.Message;
                return 0;

            }
            catch (System.TimeoutException te)
            {
                p_data_out = 0;
                p_txtError = te.Message;
                return 0;
            }
            catch (Exception e)
            {
                 // A non-array input fails the cast inside the try and arrives here as a
                 // COMException carrying only its message.
                 throw new COMException(e.Message);
            }
        }
        public int Generic([In] object pDataIN, out object pDataOUT)
        {
            object[] data;

            // DBNull becomes {""} as in AS_DataRequest. Other values are cast outside the try, so
            // a non-array raises InvalidCastException unwrapped.
            if (pDataIN is DBNull)
            {
                data = new object[1];
                data[0] = "";
            }
            else
            {
                data = (Object[])pDataIN;
            }

            try
            {
                object[] dataOut;
                int retval = com.Generic(data, out dataOut);
                pDataOUT = dataOut;
                
                return retval;
            }
            catch (System.ServiceModel.FaultException e)
            {
                 throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                 // Generic never reconnects: communication failures and timeouts both become a
                 // COMException with InactivityMessage.
                 throw new COMException(ce.GetType().FullName + InactivityMessage);
            }
            catch (System.TimeoutException te)
            {
                 throw new COMException(te.GetType().FullName + InactivityMessage);
            }
            catch (Exception e)
            {
                 throw new COMException(e.GetType().FullName + e.Message);
            }

        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException e)
            {
                 throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                 // From this method on, the messages put two spaces between the exception type
                 // name and the text.
                 throw new COMException(ce.GetType().FullName + "  " + InactivityMessage);
            }
            catch (System.TimeoutException te)
            {
                 throw new COMException(te.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception e)
            {
                 throw new COMException(e.GetType().FullName + "  " + e.Message);
            }

        }

        public void ActualizarSalidas(string pStCodProg)
        {

            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException e)
            {
                 throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                 throw new COMException(ce.GetType().FullName + "  " + InactivityMessage);
            }
            catch (System.TimeoutException te)
            {
                 throw new COMException(te.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception e)
            {
                 throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void BuscarPathProgramaArreglo([In] object pArrPrograma, string pStParams, string pStTipUsua,
                                              string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // A non-array pArrPrograma fails this cast and is reported through the general
                // handler below.
                object[] vals = (Object[])pArrPrograma;
                object[] dataOut;
                com.BuscarPathProgramaArreglo(vals, pStParams, pStTipUsua, pStCodUsua, out dataOut);
                pDataOUT = dataOut;

            }
            catch (System.ServiceModel.FaultException e)
            {
                 throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                 throw new COMException(ce.GetType().FullName + "  " + InactivityMessage);
            }
            catch (System.TimeoutException te)
            {
                 throw new COMException(te.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public int GenerarRMT([In] object pDataIN)
        {
            try
            {
                object[] val = (Object[])pDataIN;
                // The service's integer result is returned unchanged.
                return com.GenerarRMT(val);
            }
            catch (System.ServiceModel.FaultException e)
            {
                 throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                 throw new COMException(ce.GetType().FullName + "  " + InactivityMessage);
            }
            catch (System.TimeoutException te)
            {
                 throw new COMException(te.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception e)
            {
                 throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void AsignaEmpresa([In] object pDataIN)
        {
            try
            {
                object[] val = (Object[])pDataIN;
                // No reply is read back; a failure surfaces only as a COMException.
                com.AsignaEmpresa(val);   
            }
            catch (System.ServiceModel.FaultException e)
            {
                 throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                 throw new COMException(ce.GetType().FullName + "  " + InactivityMessage);
            }
            catch (System.TimeoutException te)
            {
                 throw new COMException(te.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception e)
            {
                 throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Reconnects and retries once on a communication failure or timeout, like AS_ApplyUpdates.
        /// A login failure during the reconnect surfaces as the COMException from InicializaServer.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] val = (Object[])pDataIN;
                object[] dataOut;
                int retVal = com.EjecutarSQL(val, out dataOut, out pStError);
                pDataOUT = dataOut;
                return retVal;
            }
            catch (System.ServiceModel.FaultException e)
            {
                 throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {

                 InicializaServer();
                // The cast is repeated because val from the try block is out of scope inside the
                // handler.
                object[] val = (Object[])pDataIN;
                object[] dataOut;
                int retVal = com.EjecutarSQL(val, out dataOut, out pStError);
                pDataOUT = dataOut;
                return retVal;
            }
            catch (System.TimeoutException)
            {
               
                 InicializaServer();
                object[] val = (Object[])pDataIN;
                object[] dataOut;
                int retVal = com.EjecutarSQL(val, out dataOut, out pStError);
                pDataOUT = dataOut;
                return retVal;
            }
            catch (Exception e)
            {
                 throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
    }
}
