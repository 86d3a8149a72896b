/*
 * Exposes a COM-registered class that forwards each IKCoRencu and IAppServer call to a WCF session
 * channel and turns service exceptions into COMException for COM callers. Set_Appserver must run
 * first, because it creates the channel and stores the two values used to rebuild it. ProgramLogin
 * stores the login input. On a communication failure or timeout, several methods call
 * InicializaServer to rebuild the channel and log in again with the stored input, then repeat the
 * call once; the rest report such failures as COMException.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using KactusDiscovery;
using System.Runtime.InteropServices;

namespace KCoRencuBD
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("217F6100-FF04-4D79-AAFC-D0098EF63C0D")]
    [ProgId("KCoRencuBD.KCoRencu")]
    public class KCoRencu : IKCoRencu, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Channel proxy to the service, null until Set_Appserver runs; a call made before then
        /// raises NullReferenceException inside the try, which the general catch reports as a
        /// COMException naming that type.
        /// </summary>
        private ServiceReference.IKCoRencuWCF com;
        /// <summary>
        /// Login input kept by ProgramLogin so InicializaServer can repeat the login after a
        /// reconnect.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// These two receive the output and error text of the login done by InicializaServer; the
        /// error text becomes the COMException message when that login returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Arguments of the last Set_Appserver call, replayed by InicializaServer to build a new
        /// channel.
        /// </summary>
        private string g_host;
        private string g_service;
        /// <summary>
        /// Fixed text appended to the exception type name when a communication failure or timeout
        /// is reported instead of retried.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Does no setup, so Set_Appserver has to be called before any service method.
        /// </summary>
        public KCoRencu()
		{

			
		}

        /// <summary>
        /// Rebuilds the channel from the stored host and service values and logs in again with the
        /// stored input. Any return code other than 1 counts as success; on 1 the login error text
        /// is thrown. Because ProgramLogin turns communication failures and timeouts into code 1, a
        /// reconnect that cannot reach the service ends here as a COMException.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_service);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        #region Midas.IAppServer Members

        /// <summary>
        /// Forwards the update delta, mapping a null result to DBNull.Value, which COM interop
        /// passes as a Null variant rather than an Empty one.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object obj;
            try
            {
                obj = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (obj == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return obj;
                }

            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so it has to be caught
                // first; a fault reported by the service is passed on without a retry.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Reconnects and repeats the call once; the repeated call sits outside the try, so
                // an exception from it reaches the caller as thrown rather than as a COMException.
                InicializaServer();
                obj = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (obj == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return obj;
                }
            }
            catch (TimeoutException ex)
            {
                // TimeoutException does not derive from CommunicationException, so it needs its
                // own reconnect and single retry.
                InicializaServer();
                obj = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (obj == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return obj;
                }
            }
            catch (Exception ex)
            {
                // Any other exception is reported with its type name placed directly before its
                // message.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Normalizes the COM arguments before forwarding: a null CommandText becomes an empty
        /// string and Params becomes an array, because the service contract takes object[].
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }
            // DBNull is turned into an empty string so that it gets wrapped below; for example, a
            // DBNull Params is sent as a one-element array holding "".
            if (Params is DBNull)
            {
                Params = "";
            }
            object[] InputParams;
            // An array is passed through as is; any other value, such as the number 5, is wrapped
            // as [5].
            if (Params is object[] && !(Params is DBNull))
            {
                InputParams = (object[])Params;
            }
            else
            {
                InputParams = new object[1];
                InputParams[0] = Params;
            }

            object rc;
            try
            {
                rc = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref InputParams, ref OwnerData);
                // Params is set to an empty string after the call, so values the service writes
                // back into InputParams do not reach the COM caller.
                Params = "";
                return rc;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                rc = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref InputParams, ref OwnerData);
                Params = "";
                return rc;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                rc = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref InputParams, ref OwnerData);
                Params = "";
                return rc;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Sends Data as an array, with DBNull becoming a one-element array holding an empty
        /// string. A communication failure leads to a reconnect and one retry, but a timeout does
        /// not.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {

            object[] DataParams;
            if (!(Data is DBNull))
            {
                // This cast runs before the try, so a Data value that is not an array raises
                // InvalidCastException straight to the caller; null passes through as a null
                // array.
                DataParams = (object[])Data;
            }
            else
            {
                DataParams = new object[1];
                DataParams[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, DataParams);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, DataParams);
            }
            catch (TimeoutException ex)
            {
                // A timeout is reported with the fixed Message instead of the exception text.
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// A communication failure leads to a reconnect and one retry; timeouts and all other
        /// exceptions become COMException.
        /// </summary>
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
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Forwards with OwnerData passed by reference, and handles failures the same way as
        /// AS_GetProviderNames.
        /// </summary>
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
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Forwards the row request unchanged; only a communication failure leads to a reconnect
        /// and one retry.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Unlike the other IAppServer calls, nothing is retried here: a communication failure
        /// becomes a COMException carrying the exception message, and a timeout becomes one
        /// carrying the fixed Message.
        /// </summary>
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
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
		#endregion

		/// <summary>
		/// Stores both values so InicializaServer can rebuild the channel later with the same
		/// arguments. The previous channel, faulted or not, is aborted before it is replaced.
		/// </summary>
		public void Set_Appserver(string valueA, string valueB)
		{
			g_host = valueA;
			g_service = valueB;

			if (com != null)
			{
				((IClientChannel)com).Abort();
			}

			// Each new channel opens a new session, which the service contract requires, and
			// InicializaServer follows this call with a fresh login.
			com = new ServiceWrapper<ServiceReference.IKCoRencuWCF>(valueA, valueB).Channel;
		}

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        #region IDisposable Members

        /// <summary>
        /// Closes the channel when it is usable and aborts it when it is faulted, since Close on a
        /// faulted WCF channel throws; nothing happens if Set_Appserver was never called.
        /// </summary>
        public void Dispose()
        {
			if (com != null)
			{
				if (((IClientChannel)com).State == CommunicationState.Faulted)
				{
					((IClientChannel)com).Abort();
				}
				else
				{
					((IChannel)com).Close();
				}
			}            
        }

        #endregion

        /// <summary>
        /// The input is stored before the call so a later reconnect can log in again with it.
        /// Communication failures and timeouts return the failure code 1 with p_data_out set to 0
        /// and the exception text, so InicializaServer raises it instead of retrying the call.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored even if the call below fails, so the next reconnect reuses this input.
                g_data_in = p_data_in;
				// A non-array input raises InvalidCastException, which the final catch reports
				// with its message only, without the type name.
				Object[] vlArrDataIN = (Object[])p_data_in;
				Object[] vlArrDataOUT;
				int vlRc = com.ProgramLogin(vlArrDataIN, out vlArrDataOUT, out p_txtError);
				p_data_out = vlArrDataOUT;
				return vlRc;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // When the service cannot be reached, p_data_out gets the integer 0 instead of an
                // array.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }
        /// <summary>
        /// Forwards a generic request, sending DBNull input as a one-element array holding an empty
        /// string; no failure is retried.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            Object[] vlArrDataIN;
            if (pDataIN is DBNull)
            {
                vlArrDataIN = new object[1];
                vlArrDataIN[0] = "";
            }
            else
            {
                // This cast runs before the try, so a non-array input raises InvalidCastException
                // directly to the COM caller.
                vlArrDataIN = (Object[])pDataIN;
            }

            
            try
            {
                object[] vlArrDataOUT;
                int vlRc = com.Generic(vlArrDataIN, out vlArrDataOUT);
                pDataOUT = vlArrDataOUT;
                return vlRc;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Communication failures are not retried here; the caller gets the type name
                // followed by the fixed Message.
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + this.Message); 
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Returns the date from the service without any retry; the error messages join the
        /// exception type name and its text with two spaces.
        /// </summary>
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
            catch (CommunicationException ex)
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
        /// <summary>
        /// Passes the program code to the service and reports failures the same way as
        /// BuscarFechaServidor.
        /// </summary>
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
            catch (CommunicationException ex)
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
        /// <summary>
        /// The array cast sits inside the try, so a non-array pArrPrograma is reported as a
        /// COMException naming InvalidCastException.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                Object[] vlArrPrograma = (object[])pArrPrograma;
				Object[] vlArrDataOUT;
				com.BuscarPathProgramaArreglo(vlArrPrograma, pStParams, pStTipUsua, pStCodUsua, out vlArrDataOUT);
				pDataOUT = vlArrDataOUT;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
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
        /// <summary>
        /// Returns the service's integer result and reports failures without retry, the same way as
        /// BuscarFechaServidor.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                Object[] vlArrDataIN = (object[])pDataIN;
                return com.GenerarRMT(vlArrDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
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
        /// <summary>
        /// Sends the input array to the service and returns nothing; no failure is retried.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                Object[] vlArrDataIN = (object[])pDataIN;
                com.AsignaEmpresa(vlArrDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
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
        /// <summary>
        /// Returns the service's code, with the output array and error text as out values. Both
        /// communication failures and timeouts lead to a reconnect and one retry.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                Object[] vlArrDataIN = (object[])pDataIN;
				Object[] vlArrDataOUT;
				int vlRc = com.EjecutarSQL(vlArrDataIN, out vlArrDataOUT, out pStError);
				pDataOUT = vlArrDataOUT;
				return vlRc;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                // The cast is repeated because the locals of the try block are out of scope in the
                // catch.
                Object[] vlArrDataIN = (object[])pDataIN;
                Object[] vlArrDataOUT;
                int vlRc = com.EjecutarSQL(vlArrDataIN, out vlArrDataOUT, out pStError);
                pDataOUT = vlArrDataOUT;
                return vlRc;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                Object[] vlArrDataIN = (object[])pDataIN;
                Object[] vlArrDataOUT;
                int vlRc = com.EjecutarSQL(vlArrDataIN, out vlArrDataOUT, out pStError);
                pDataOUT = vlArrDataOUT;
                return vlRc;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
    }
}
