/*
 * Exposes a WCF service contract to COM callers by forwarding each call over a session channel and
 * turning every error into a COMException. Set_Appserver must run first, because it builds the
 * channel and stores the address pair. ProgramLogin keeps its input so that InicializaServer can
 * rebuild the channel from the stored values and replay the login. Some methods react to a
 * communication failure or timeout by reconnecting and repeating the call once: AS_ApplyUpdates,
 * AS_GetRecords and EjecutarSQL do so on either error, and AS_DataRequest, AS_GetProviderNames,
 * AS_GetParams and AS_RowRequest only on communication failures. The other methods report these
 * errors with a fixed inactivity message instead.
 */
using System;
using System.ServiceModel;
using Midas;
using System.Runtime.InteropServices;
using KFdRepfdBD.ServiceReference;
using KactusDiscovery;

namespace KFdRepfdBD
{
    /// <summary>
    /// COM contract for the report calls; the Guid fixes the interface identity under which COM
    /// clients bind to it.
    /// </summary>
    [ComVisible(true)]
    [Guid("84480954-E8E1-472F-9A93-8EFDF8643684")]

    public interface IReportClient
    {
        /// <summary>
        /// Must be called before any other member, since it creates the channel every call goes
        /// through.
        /// </summary>
        void Set_Appserver(string valueA, string valueB);
        /// <summary>
        /// A result of 1 is treated as a failed login by InicializaServer; communication failures
        /// come back as 0 with the text in p_txtError.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out String p_txtError);
        int Generic(System.Object pDataIN, out System.Object pDataOUT);

        System.DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(System.Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out System.Object pDataOUT);
        int GenerarRMT(System.Object pDataIN);
        void AsignaEmpresa(System.Object pDataIN);
        int EjecutarSQL(System.Object pDataIN, out System.Object pDataOUT, out string pStError);
    }



    /// <summary>
    /// AutoDual publishes a class interface for both early- and late-bound COM clients, and the
    /// ProgId lets them create the object by name; the AS_ members implement IAppServer.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("385F04ED-B7D4-46F5-BB5F-B10A8CD10F0F")]
    [ProgId("KFdRepfdBD.KFdRepfd")]
    public class KFdRepfd : IReportClient, IAppServer, IDisposable
    {
        /// <summary>
        /// Null until Set_Appserver runs, and replaced with a new channel on every reconnect.
        /// </summary>
        private IKFdRepfdWCF com;

        /// <summary>
        /// Appended to the exception type name when a call fails through timeout or lost
        /// connection, so the COM caller sees a prompt to log in again.
        /// </summary>
        private string InactivityMessage = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Last login input, replayed by InicializaServer after a reconnect.
        /// </summary>
        private Object g_data_in;
        /// <summary>
        /// Receive the outputs of the replayed login; only g_Txterror is read, as the text of the
        /// COMException on a refused login.
        /// </summary>
        private Object g_data_out;
        private string g_Txterror;

        /// <summary>
        /// Endpoint pair kept from the last Set_Appserver call so that a reconnect targets the same
        /// server.
        /// </summary>
        private string g_valueA;
        private string g_valueB;


        /// <summary>
        /// Builds a fresh channel from the saved pair, then logs in again with the saved input;
        /// callers repeat their request only after this returns.
        /// </summary>
        private void InicializaServer()
        {

            Set_Appserver(g_valueA, g_valueB);
            // Only 1 aborts; a login that itself fails to communicate returns 0, so the caller
            // still goes on to its single repeated call.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }

        }



        /// <summary>
        /// A null result from the service is returned as DBNull so COM callers receive an empty
        /// variant rather than a null reference.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return result;
                }
            }
            catch (System.ServiceModel.FaultException fex)
            {
                // FaultException derives from CommunicationException, so this clause has to come
                // first; a fault raised by the service is reported, not retried.
                throw new System.Runtime.InteropServices.COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            {
                // Reconnect and repeat once; an exception from the repeated call leaves the method
                // unwrapped, because sibling catch clauses do not cover code inside a catch block.
                InicializaServer();

                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (result == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return result;
                }
            }
            catch (System.TimeoutException tex)
            {
                // TimeoutException is not a CommunicationException, so it needs its own clause to
                // get the same reconnect and single repeat.
                InicializaServer();

                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (result == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return result;
                }
            }
            catch (System.Exception ex)
            {
                // Type name and message are joined without a separator, for example
                // "System.InvalidCastException" directly followed by the message text.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }

        }


        /// <summary>
        /// Normalizes the COM arguments to what the contract needs: a non-null string and an object
        /// array of parameters.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {

            if (CommandText == null)
            {
                CommandText = "";
            }

            // DBNull becomes "", which the next step wraps, so the service receives a one-element
            // array holding "".
            if (Params is System.DBNull)
            {
                Params = "";
            }

            object[] param;

            // An array is passed through unchanged; any single value such as 5 is wrapped as a
            // one-element array holding 5.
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
                // The array the service returns through the ref argument is not copied back; the
                // caller's Params is reset to "" once the call succeeds.
                object r = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param, ref OwnerData);
                Params = "";
                return r;
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new System.Runtime.InteropServices.COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            {

                InicializaServer();

                object r = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param, ref OwnerData);
                Params = "";
                return r;
            }
            catch (System.TimeoutException tex)
            {
                InicializaServer();

                object r = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param, ref OwnerData);
                Params = "";
                return r;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }

        }

        public object AS_DataRequest(string ProviderName, object Data)
        {


            object[] Datos;
            // DBNull is replaced by a one-element array holding ""; any other non-array value
            // fails the cast, which stands before the try, and reaches the caller as an
            // InvalidCastException.
            if (!(Data is System.DBNull))
            {
                Datos = (object[])Data;
            }
            else
            {
                Datos = new object[1]; Datos[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, Datos);
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new System.Runtime.InteropServices.COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            {

                InicializaServer();
                return com.AS_DataRequest(ProviderName, Datos);
            }
            catch (System.TimeoutException tex)
            {
                // Timeouts are not retried here, unlike communication failures; the caller gets
                // the type name plus the inactivity message.
                throw new System.Runtime.InteropServices.COMException(tex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// Same reconnect-and-repeat rule as AS_DataRequest: one more attempt after a communication
        /// failure, none after a timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new System.Runtime.InteropServices.COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException tex)
            {
                throw new System.Runtime.InteropServices.COMException(tex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// OwnerData travels by ref, so the value the service sends back replaces the caller's.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {

            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new System.Runtime.InteropServices.COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException tex)
            {
                throw new System.Runtime.InteropServices.COMException(tex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Row is forwarded as received, without the DBNull or array conversion that AS_DataRequest
        /// applies.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref  OwnerData);
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new System.Runtime.InteropServices.COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref  OwnerData);
            }
            catch (System.TimeoutException tex)
            {
                throw new System.Runtime.InteropServices.COMException(tex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// No reconnect is attempted for any error; a communication failure is reported with its
        /// own message rather than the inactivity text.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new System.Runtime.InteropServices.COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            {
                throw new System.Runtime.InteropServices.COMException(cex.Message);
            }
            catch (System.TimeoutException tex)
            {
                throw new System.Runtime.InteropServices.COMException(tex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Stores the input before the call so a later reconnect can replay it, even when this
        /// login itself fails.
        /// </summary>
        public int ProgramLogin(System.Object p_data_in, out object p_data_out, out String p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                // A non-array input throws InvalidCastException, which the last clause reports
                // with the message only, without the type name the other methods add.
                System.Object[] DataIN = (System.Object[])p_data_in;
                System.Object[] DataOUT;
                int Result = com.ProgramLogin(DataIN, out DataOUT, out p_txtError);
                p_data_out = DataOUT;
                return Result;
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new System.Runtime.InteropServices.COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            {
                // On communication failure or timeout p_data_out is a boxed 0, not an array, and
                // the result 0 keeps InicializaServer from throwing.
                p_data_out = 0;
                p_txtError = cex.Message;
                return 0;
            }
            catch (System.TimeoutException tex)
            {
                p_data_out = 0;
                p_txtError = tex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }

        }


        /// <summary>
        /// DBNull is sent as a one-element array holding ""; any other non-array input fails the
        /// cast before the try and reaches the caller as an InvalidCastException, not a
        /// COMException.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {

            object[] Datos;
            if (pDataIN is System.DBNull)
            {
                Datos = new object[1]; Datos[0] = "";
            }
            else
            {
                Datos = (object[])pDataIN;
            }
            try
            {
                object[] Resp;
                int r = com.Generic(Datos, out Resp);
                pDataOUT = Resp;
                return r;
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new System.Runtime.InteropServices.COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            {
                // Neither communication failures nor timeouts are retried; both produce the
                // inactivity message.
                throw new System.Runtime.InteropServices.COMException(cex.GetType().FullName + InactivityMessage);
            }
            catch (System.TimeoutException tex)
            {
                throw new System.Runtime.InteropServices.COMException(tex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// Saves the address pair for later reconnects and replaces the channel; the previous
        /// channel is aborted, as it may be broken and is not used again.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {

            // These two fields are what InicializaServer passes back into this method when it
            // rebuilds the channel.
            this.g_valueA = valueA;
            this.g_valueB = valueB;

            if (com != null)
            {
                ((IClientChannel)com).Abort();
            }
            // The channel comes from a ServiceWrapper built with both values; the Faulted handler
            // attached next does nothing itself.
            com = new ServiceWrapper<IKFdRepfdWCF>(valueA, valueB).Channel;
            ((IClientChannel)com).Faulted += OnChannelFaulted;
        }


        /// <summary>
        /// Empty body, so a faulted channel is noticed only through the exception of the next call
        /// made on it.
        /// </summary>
        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }


        /// <summary>
        /// A faulted WCF channel must be aborted, since Close on it throws; a healthy channel is
        /// closed gracefully.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {

                if (((IClientChannel)com).State == System.ServiceModel.CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }



            }
        }

        /// <summary>
        /// Not retried; in this and the later methods the type name and message are joined by two
        /// spaces.
        /// </summary>
        public System.DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }


            catch (System.ServiceModel.FaultException fex)
            {
                throw new System.Runtime.InteropServices.COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            {
                throw new System.Runtime.InteropServices.COMException(cex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (System.TimeoutException tex)
            {
                throw new System.Runtime.InteropServices.COMException(tex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Fire-and-forget from the caller's view: no result, and every failure surfaces as a
        /// COMException.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {


            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new System.Runtime.InteropServices.COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            {
                throw new System.Runtime.InteropServices.COMException(cex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (System.TimeoutException tex)
            {
                throw new System.Runtime.InteropServices.COMException(tex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }




        }

        /// <summary>
        /// The cast sits inside the try, so a non-array pArrPrograma becomes a COMException naming
        /// InvalidCastException.
        /// </summary>
        public void BuscarPathProgramaArreglo(System.Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out System.Object pDataOUT)
        {
            try
            {
                System.Object[] col_Progr = (System.Object[])pArrPrograma;
                System.Object[] DataOUT;
                com.BuscarPathProgramaArreglo(col_Progr, pStParams, pStTipUsua, pStCodUsua, out DataOUT);
                pDataOUT = DataOUT;
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new System.Runtime.InteropServices.COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            {
                throw new System.Runtime.InteropServices.COMException(cex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (System.TimeoutException tex)
            {
                throw new System.Runtime.InteropServices.COMException(tex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's integer as is; as above, a non-array input becomes a COMException
        /// rather than an InvalidCastException.
        /// </summary>
        public int GenerarRMT(System.Object pDataIN)
        {
            try
            {
                System.Object[] DataIN = (System.Object[])pDataIN;
                return com.GenerarRMT(DataIN);
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new System.Runtime.InteropServices.COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            {
                throw new System.Runtime.InteropServices.COMException(cex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (System.TimeoutException tex)
            {
                throw new System.Runtime.InteropServices.COMException(tex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Sends the input array and expects nothing back; communication failures and timeouts are
        /// not retried.
        /// </summary>
        public void AsignaEmpresa(System.Object pDataIN)
        {


            try
            {
                System.Object[] DataIN = (System.Object[])pDataIN;
                com.AsignaEmpresa(DataIN);

            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new System.Runtime.InteropServices.COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            {
                throw new System.Runtime.InteropServices.COMException(cex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (System.TimeoutException tex)
            {
                throw new System.Runtime.InteropServices.COMException(tex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Retries once after a communication failure or a timeout, re-casting the input inside
        /// each handler because the first cast's local is out of scope there.
        /// </summary>
        public int EjecutarSQL(System.Object pDataIN, out System.Object pDataOUT, out string pStError)
        {
            try
            {
                System.Object[] DataIN = (System.Object[])pDataIN;
                System.Object[] DataOUT;
                int Retorno = com.EjecutarSQL(DataIN, out DataOUT, out pStError);
                pDataOUT = DataOUT;
                return Retorno;

            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new System.Runtime.InteropServices.COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            {

                // The reconnect replays the stored login first; pStError then comes from the
                // repeated call, not from that login.
                InicializaServer();
                System.Object[] DataIN = (System.Object[])pDataIN;
                System.Object[] DataOUT;
                int Retorno = com.EjecutarSQL(DataIN, out DataOUT, out pStError);
                pDataOUT = DataOUT;
                return Retorno;
            }
            catch (System.TimeoutException tex)
            {
                InicializaServer();
                System.Object[] DataIN = (System.Object[])pDataIN;
                System.Object[] DataOUT;
                int Retorno = com.EjecutarSQL(DataIN, out DataOUT, out pStError);
                pDataOUT = DataOUT;
                return Retorno;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
    }
}
