/*
 * Exposes a remote session-based service to COM clients. Each public method casts its COM variant
 * arguments to the arrays the service contract expects, forwards the call over the channel held in
 * com, and turns failures into a COMException. Set_Appserver must run first, because it creates
 * that channel and keeps the two values needed to rebuild it. ProgramLogin keeps its input, so
 * InicializaServer can rebuild the channel and log in again after a CommunicationException or
 * TimeoutException; several methods then retry the call once on the new channel. Dispose ends the
 * channel and aborts it if it is faulted.
 */
namespace KNmCarnoBD
{
    using System;
    using KNmCarnoBD.ServiceReference;
    using System.ServiceModel.Channels;
    using System.ServiceModel;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Runtime.InteropServices;



        /// <summary>
        /// AutoDual publishes the class's public methods through a generated dual interface,
        /// alongside IKNmCarno; COM clients create the object by the ProgId.
        /// </summary>
        [ComVisible(true)]
        [ClassInterface(ClassInterfaceType.AutoDual)]
        [Guid("1E1D7562-FC04-4CA9-9619-B954B40E5DAD")]
        [ProgId("KNmCarnoBD.KNmCarno")]
    public class KNmCarno :IKNmCarno, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// The text is a fixed notice that the idle time was exceeded and the user must log in
        /// again. It is appended to the exception type name in the COMException raised for timeouts
        /// and, in several methods, for communication failures.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Stays null until Set_Appserver runs. A call made before that fails with a
        /// NullReferenceException, which most methods' general catch turns into a COMException
        /// whose text starts with System.NullReferenceException.
        /// </summary>
        private IKNmCarnoWCF com;
        /// <summary>
        /// g_data_in holds the last login input, which InicializaServer replays; g_data_out and
        /// g_Txterror receive that replay's output and error text.
        /// </summary>
        private object g_data_in, g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Kept by Set_Appserver so that InicializaServer can build an equivalent channel without
        /// the caller supplying these values again.
        /// </summary>
        private string g_valueA;
        private string g_valueB;

        /// <summary>
        /// Builds no channel; Set_Appserver has to be called before any forwarding method.
        /// </summary>
        public KNmCarno()
        {
        }
        /// <summary>
        /// The contract requires sessions, and a new channel opens a new session, so the login must
        /// be repeated before the caller retries. Only a result of 1 throws. ProgramLogin answers a
        /// communication or timeout failure with 0, so in that case the caller's retry still runs
        /// on the new channel.
        /// </summary>
        private void InicializaServer()
        {
            this.Set_Appserver(g_valueA, g_valueB);
            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1) { throw new System.Runtime.InteropServices.COMException(g_Txterror); }
        }
        #region Metodos Principales
        /// <summary>
        /// Keeps both values so a later reconnect can create an equivalent channel. Each call
        /// aborts and replaces the channel in use.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;
            if (com != null) { ((IClientChannel)(com)).Abort(); }
            // Set_Appserver and Dispose cast this Channel to IClientChannel, so the wrapper's
            // channel must support that cast.
            this.com = new KactusDiscovery.ServiceWrapper<IKNmCarnoWCF>(valueA, valueB).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        #endregion

        #region IAppServer Members

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                // A null result is returned as DBNull.Value, so the COM caller receives a
                // database-null variant rather than a null reference.
                object row = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (row == null){return System.DBNull.Value;}
                else {return row;}
             
            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so it is caught first. A
                // fault reported by the service is passed on as its message and never triggers a
                // reconnect.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects and retries exactly once. An exception from InicializaServer or from
                // the retried call is thrown inside this catch, so the later catch clauses do not
                // wrap it and it reaches the caller unchanged.
                InicializaServer();
                object row = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (row == null){return System.DBNull.Value;}
                else {return row;}
            }
            catch (TimeoutException)
            {
                // Timeouts get the same single retry here, unlike most other methods, which report
                // a timeout without retrying.
                InicializaServer();
                object row = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (row == null){return System.DBNull.Value;}
                else {return row;}
            }
            catch (System.Exception ex)
            {
                // Any other exception becomes a COMException whose text is the full type name
                // followed directly by the message, with no separator.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // The arguments are normalized before the try, so the first call and the retry share
            // the same CommandText and arrParams.
            if (CommandText == null){CommandText = "";}
            // A DBNull Params is first turned into "", and any non-array value is then wrapped in
            // a one-element array. For example, Params = 5 sends {5}, DBNull sends {""}, and an
            // object[] is sent unchanged.
            if (Params is System.DBNull){Params = "";}
            object[] arrParams;
            if (Params is object[]){arrParams = (object[])Params;}
            else{arrParams = new object[1]{Params};}
          
            try
            {
                object row = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                // Params is reset to "" after every successful call. Whatever the service wrote
                // back into arrParams is not returned to the caller.
                Params = "";
                return row;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object row = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return row;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object row = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return row;
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] arrData;
            // This cast runs before the try, so a Data value that is neither DBNull nor an
            // object[] throws InvalidCastException straight to the caller instead of as a
            // COMException.
            if (!(Data is System.DBNull)) { arrData = (object[])Data; }
            else { arrData = new object[1] { "" }; }
            try
            {
                return com.AS_DataRequest(ProviderName, arrData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Only communication failures are retried in this method.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, arrData);
            }
            catch (TimeoutException ex)
            {
                // A timeout is reported, not retried. The text is the full type name plus the
                // fixed Message, without the original exception text.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                // Faults pass through as their message, communication failures reconnect and retry
                // once, and timeouts are reported without a retry, the same as AS_DataRequest.
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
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
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                // Row is forwarded as given; this method does no DBNull handling, unlike
                // AS_DataRequest and AS_GetRecords.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);

            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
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
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // AS_Execute never reconnects. A communication failure becomes a COMException
                // carrying only the original message, and com is left as it is until another
                // method or Set_Appserver replaces it.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion

        #region "Metodos WCF"

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the call, so InicializaServer can replay this login even when this
                // call itself fails.
                g_data_in = p_data_in;
                // The cast is inside the try, so a non-array input surfaces through the general
                // catch as a COMException with the cast's message.
                System.Object[] arrPasoParametros = (System.Object[])p_data_in;
                System.Object[] arrParametrosRetorno;
                int resultado = com.ProgramLogin(arrPasoParametros, out arrParametrosRetorno, out p_txtError);
                p_data_out = arrParametrosRetorno;
                return resultado;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Communication and timeout failures are not thrown. The caller gets 0 as the
                // result, the boxed integer 0 as output, and the exception message as error text,
                // and no reconnect is attempted.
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
            catch (System.Exception ex)
            {
                // Only the message is kept here, without the type name that the other methods
                // prepend.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] arrParam;
            // DBNull input is sent as {""}. Any other input is cast outside the try, so a
            // non-array value throws InvalidCastException unwrapped.
            if (pDataIN is System.DBNull){arrParam = new object[1]{""};}
            else{arrParam = (System.Object[])pDataIN;}
            try
            {
                System.Object[] arrParametrosRetorno;
                int resultado = com.Generic(arrParam, out arrParametrosRetorno);
                pDataOUT = arrParametrosRetorno;
                return resultado;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Neither communication failures nor timeouts are retried; both report the type
                // name plus the fixed Message.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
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
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // In this method and the rest of the class, the type name and the text are
                // separated by two spaces.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                // Nothing comes back from this call; success is only the absence of an exception.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so a non-array pArrPrograma surfaces as a
                // COMException naming InvalidCastException.
                System.Object[] arrPasoParametros = (System.Object[])pArrPrograma;
                System.Object[] arrParametrosRetorno;
                com.BuscarPathProgramaArreglo(arrPasoParametros, pStParams, pStTipUsua, pStCodUsua, out arrParametrosRetorno);
                // pDataOUT is assigned only on success, because every failure path throws.
                pDataOUT = arrParametrosRetorno;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                System.Object[] arrPasoDatosIn = (System.Object[])pDataIN;
                // The service's integer result is returned unchanged; failures are never retried
                // in this method.
                return com.GenerarRMT(arrPasoDatosIn);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                System.Object[] arrPasoDatosIn = (System.Object[])pDataIN;
                // A lost connection is not re-established here; the caller receives the type name
                // plus the fixed Message.
                com.AsignaEmpresa(arrPasoDatosIn);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                System.Object[] arrPasoDatosIn = (System.Object[])pDataIN;
                System.Object[] arrDatosOutRetorno;
                var res = com.EjecutarSQL(arrPasoDatosIn, out arrDatosOutRetorno, out pStError);
                pDataOUT = arrDatosOutRetorno;
                return res;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Like AS_ApplyUpdates, both communication failures and timeouts rebuild the
                // channel, log in again and repeat the call once. The input is cast again because
                // the try block's locals are out of scope in this catch.
                InicializaServer();
                System.Object[] arrPasoDatosIn = (System.Object[])pDataIN;
                System.Object[] arrDatosOutRetorno;
                var res = com.EjecutarSQL(arrPasoDatosIn, out arrDatosOutRetorno, out pStError);
                pDataOUT = arrDatosOutRetorno;
                return res;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                System.Object[] arrPasoDatosIn = (System.Object[])pDataIN;
                System.Object[] arrDatosOutRetorno;
                var res = com.EjecutarSQL(arrPasoDatosIn, out arrDatosOutRetorno, out pStError);
                pDataOUT = arrDatosOutRetorno;
                return res;
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        #endregion
        public void Dispose()
        {
            // Closing a faulted channel throws, so a faulted channel is aborted instead. com is
            // not cleared afterwards, so the object keeps its reference to the ended channel.
            if (com != null)
                if (((IClientChannel)(com)).State == CommunicationState.Faulted)
                    ((IClientChannel)(com)).Abort();
                else
                    ((IClientChannel)(com)).Close();
        }
    }
}
