/*
 * Exposes a COM-visible object that forwards each call to a WCF service channel and turns
 * transport and service errors into COMException for COM callers. Set_Appserver must run first,
 * because it builds the channel held in com; ProgramLogin then stores its input in g_data_in. When
 * some methods get a CommunicationException or TimeoutException, they call InicializaServer, which
 * rebuilds the channel from the remembered host and port, replays that login, and then retries the
 * call once. COM variants are reshaped on the way in: a DBNull input becomes a one-element array
 * holding an empty string, and other inputs are cast to object[] where the contract needs an
 * array.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.ServiceModel.Channels;
using KactusDiscovery;


namespace KAcSprocBD
{
    /// <summary>
    /// AutoDual exposes the class's public members, including the Midas.IAppServer methods, to COM
    /// through a dual interface under this ProgId.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("1CFBC387-F38C-4E94-91D2-503552297C87")]
    [ProgId("KAcSprocBD.KAcSproc")]

    public class KAcSproc : IKAcSproc, Midas.IAppServer, IDisposable
    {
        #region**Constructor**
        /// <summary>
        /// Appended after an exception's type name when a call fails by timeout or lost connection,
        /// so the COM caller sees the type followed by this text.
        /// </summary>
        String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Does no setup, so com stays null until Set_Appserver runs; a service call made earlier
        /// fails inside its try block and reaches the caller as a COMException.
        /// </summary>
        public KAcSproc()
        {
        }

        /// <summary>
        /// Requires an earlier ProgramLogin, since it replays g_data_in. Anything thrown here runs
        /// inside a catch clause of the caller, so it is not caught by that method's later clauses
        /// and reaches the COM caller directly.
        /// </summary>
        void InicializaServer()
        {
            // Replaces the failed channel with a new one; the contract requires a session, and a
            // fresh channel starts a new session, so the login below runs on it.
            Set_Appserver(g_host, g_port);
            // Login is replayed with the input remembered from the last ProgramLogin call; a
            // result of 1 means the login was refused or did not reach the server, and that is
            // reported with its error text.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                // A replayed login overwrites g_data_out and g_Txterror, and the text in
                // g_Txterror becomes the COMException message.
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
            
            
        }


        #endregion




         #region **Variables Privadas**
        /// <summary>
        /// The service channel, replaced on each Set_Appserver call, including every reconnect made
        /// by InicializaServer.
        /// </summary>
        KAcSprocBD.ServiceReference.IKAcSprocWCF com;
        /// <summary>
        /// Input of the most recent ProgramLogin, kept so InicializaServer can log in again with
        /// the same data.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// These two receive the outputs of a replayed login; only g_Txterror is read afterwards.
        /// </summary>
        object g_data_out;
        string g_Txterror;        
        /// <summary>
        /// Host and port are remembered so that a reconnect targets the same server as the first
        /// call.
        /// </summary>
        string g_host;
        string g_port;
        #endregion
        #region**SET y GET**

        /// <summary>
        /// Stores the address before building the channel, so later reconnects reuse it without the
        /// caller supplying it again.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;

            ServiceWrapper<KAcSprocBD.ServiceReference.IKAcSprocWCF> service = new ServiceWrapper<KAcSprocBD.ServiceReference.IKAcSprocWCF>(host, port);
            com = service.Channel;
        }


        #endregion

        #region ** Midas.IAppServer **

       /// <summary>
       /// Returns the service's result, with null turned into DBNull.Value. A lost connection is
       /// retried once after a reconnect; a timeout is retried only if it arrives before the
       /// channel's OperationTimeout has elapsed.
       /// </summary>
       public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
		{

         // Mono reports a lost connection as a TimeoutException before the operation's timeout.
         DateTime inicio = DateTime.UtcNow;
         try
         {            

			  // Example: if the service returns null, the COM caller receives DBNull.Value instead
			  // of a null reference.
			  return com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData) ?? DBNull.Value; 
            }
            catch (FaultException FE)
            {
                // Service-side faults are never retried; the fault's own message is passed through
                // without a type name.
                throw new System.Runtime.InteropServices.COMException(FE.Message);
            }
		  catch (CommunicationException)
		  {
                 // If the retry fails again, that exception is not caught by the clauses below and
                 // reaches the caller unwrapped.
                 InicializaServer();
                 return com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData) ?? DBNull.Value; 
		  }
            catch (TimeoutException E)
            {
                // Once the operation's timeout has passed the server may have applied the delta
                // already, so it is not sent again.
                if (DateTime.UtcNow - inicio >= ((IContextChannel)com).OperationTimeout)
                {
                    // The message is the exception type's full name followed directly by the
                    // inactivity text.
                    throw new System.Runtime.InteropServices.COMException(E.GetType().FullName + Message);
                }
                InicializaServer();
                return com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData) ?? DBNull.Value;
            }
            catch (Exception ex)
            {
            throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
		  }

		}

		/// <summary>
		/// Normalises the COM variants before the call, because the contract takes a string and an
		/// object[]. Both transport failures and timeouts are retried once after a reconnect, with
		/// no check on elapsed time.
		/// </summary>
		public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
		{

            // A null command text is sent as an empty string.
            if(CommandText == null){
                CommandText = "";
            }
            // DBNull becomes an empty string here and is then wrapped below, so DBNull.Value ends
            // up as new object[] { "" }.
            if (Params is DBNull)
            {
                Params = "";
            }
            
           object[] newparams;
           // Example: object[] { 1, "a" } is sent unchanged, while a scalar such as 5 becomes
           // object[] { 5 }.
           if (Params is object[] && !(Params is DBNull))
                newparams = (object[])Params;
            else
            {
                newparams = new object[1];
                newparams[0] = Params;
            }

          try
          {
              // newparams is passed by ref, so the service may send back changed values in it.
              object valor = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref newparams, ref OwnerData);

              // After a successful call the caller's Params is set to an empty string; values
              // returned through newparams are not copied back.
              Params = "";
              return valor;
          }
          catch (FaultException FE)
            {
                throw new System.Runtime.InteropServices.COMException(FE.Message); 
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // The retry sends the same newparams array, which a failed first attempt did not
                // replace.
                object valor = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref newparams, ref OwnerData);
                Params = "";
                return valor;               
            }
            catch (TimeoutException)
            {
                // Unlike AS_ApplyUpdates and EjecutarSQL, a timeout here is retried
                // unconditionally.
                InicializaServer();
                object valor = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref newparams, ref OwnerData);
                Params = "";
                return valor;
            
            }
            catch (Exception ex)
            {
              throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName+ex.Message);
		  }
		}

		/// <summary>
		/// Data must be an object[] or DBNull; the cast runs before the try block, so any other
		/// type raises InvalidCastException without the COMException wrapping.
		/// </summary>
		public object AS_DataRequest(string ProviderName, object Data)
		{

        object[] newdata;
        if (!(Data is DBNull))
                newdata = (object[])Data;
        else
        {
            newdata = new object[1];
            newdata[0] = "";
        }

        try
        {
            // Unlike AS_ApplyUpdates, a null result is returned as null.
            return com.AS_DataRequest(ProviderName, newdata); 
        }
        catch (FaultException FE)
        {
            throw new System.Runtime.InteropServices.COMException(FE.Message); 
        }
        catch (CommunicationException)
        {
            // Only a lost connection is retried; a timeout is reported to the caller without
            // reconnecting.
            InicializaServer();
            return com.AS_DataRequest(ProviderName, newdata);           
        }
        catch (TimeoutException E)
        {
            throw new System.Runtime.InteropServices.COMException(E.GetType().FullName+Message);
        }
        catch (Exception ex)
        {             
            throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName+ex.Message);
		  }
		}
       
		/// <summary>
		/// Takes no arguments; on a lost connection it reconnects and asks once more, while a
		/// timeout is reported without a retry.
		/// </summary>
		public object AS_GetProviderNames()
		{

		  try
		  {
              return com.AS_GetProviderNames();
          }
            catch (FaultException FE)
            {
                throw new System.Runtime.InteropServices.COMException(FE.Message); 
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException E)
            {
                throw new System.Runtime.InteropServices.COMException(E.GetType().FullName + Message);
            }
            catch (Exception ex)
            {             
            throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName+ex.Message);
		  }
		}

        /// <summary>
        /// OwnerData goes to the service by ref and its returned value flows straight back to the
        /// caller's variant.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
		{

		  try
		  {
              return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException FE)
            {
                throw new System.Runtime.InteropServices.COMException(FE.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException E)
            {
                throw new System.Runtime.InteropServices.COMException(E.GetType().FullName + Message);
            }
            catch (Exception ex)
            {             
            throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName+ex.Message);
		  }
		}

        /// <summary>
        /// Row is sent as it arrives, without the DBNull or array reshaping used by the other
        /// methods.
        /// </summary>
        public object AS_RowRequest(string ProviderName,object Row, int RequestType, ref object OwnerData)
		{

		  try
		  {
              return com.AS_RowRequest( ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException FE)
            {
                throw new System.Runtime.InteropServices.COMException(FE.Message); 
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException E)
            {
                throw new System.Runtime.InteropServices.COMException(E.GetType().FullName + Message);
            }
            catch (Exception ex)
            {             
            throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName+ex.Message);
		  }
		}

        /// <summary>
        /// Has no retry path: a lost connection is reported with the exception's own message rather
        /// than the inactivity text.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
		{

		  try
		  {
              com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException FE)
            {
                throw new System.Runtime.InteropServices.COMException(FE.Message);
            }
            catch (CommunicationException EX)
            {
                throw new System.Runtime.InteropServices.COMException(EX.Message);
            }
            catch (TimeoutException E)
            {
                throw new System.Runtime.InteropServices.COMException(E.GetType().FullName + Message);
            }
            catch (Exception ex)
            {             
            throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName+ex.Message);
		  }
		}
        #endregion

        #region ** Procedimientos Kactus - mdb - ** 

        /// <summary>
        /// Returns the service result; 1 means the login failed. A transport failure or timeout
        /// returns 1 with the error text instead of throwing, so InicializaServer reports it as a
        /// failed login.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // g_data_in is stored before the cast and the call, so even a refused or failed
                // login replaces the input that InicializaServer will replay.
                g_data_in = p_data_in;
                object[] tDataIn = (object[])p_data_in;

                //Usamos este argumento por que al usar el argumento de 'out object' usando 'out object[]' WCF se queda como esperando la respuesta
                object[] tDataOut;

                // The result goes into a typed object[] local first, and only then is assigned to
                // the object out parameter.
                int valor = com.ProgramLogin(tDataIn, out tDataOut, out p_txtError);
                p_data_out = tDataOut;
                return valor;
            }
            catch (FaultException FE)
            {
                throw new System.Runtime.InteropServices.COMException(FE.Message); 
            }
            catch (CommunicationException CE)
            {

                // The integer 0, not an array, goes out here, so callers must check the return
                // value before reading p_data_out.
                p_data_out = 0;
                p_txtError = CE.Message;
                return 1;
            }
            catch (TimeoutException TE)
            {                
                p_data_out = 0;
                p_txtError = TE.Message;
                return 1;
            }
            catch (Exception ex)
            {
                // Unlike the other methods, only the message is kept here, without the exception's
                // type name.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
        }

        /// <summary>
        /// DBNull input becomes new object[] { "" }; any other non-array fails the cast before the
        /// try block. No failure is retried.
        /// </summary>
        public int Generic(Object pDataIN, out object pDataOUT)
        {
            

            object[] tDataIn;
            if (pDataIN is DBNull)
            {
                tDataIn = new object[1];
                tDataIn[0] = "";
            }
            else
                tDataIn = (Object[])pDataIN;

            try
            {
                object[] tDataOut;
                int valor = com.Generic(tDataIn, out tDataOut);
                pDataOUT = tDataOut;
                return valor;
            }
            catch (FaultException FE)
            {
                throw new System.Runtime.InteropServices.COMException(FE.Message); 
            }
            catch (CommunicationException CE)
            {
                // The transport's own message is dropped; the caller sees the type name followed
                // by the inactivity text.
                throw new System.Runtime.InteropServices.COMException(CE.GetType().FullName + Message);
            }
            catch (TimeoutException TE)
            {
                throw new System.Runtime.InteropServices.COMException(TE.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// Reads the service's date and time; no failure is retried.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException FE)
            {
                throw new System.Runtime.InteropServices.COMException(FE.Message); 
            }
            catch (CommunicationException CE)
            {
                // From here on, the type name and the message are separated by two spaces, unlike
                // in the Midas.IAppServer methods.
                throw new System.Runtime.InteropServices.COMException(CE.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException TE)
            {
                throw new System.Runtime.InteropServices.COMException(TE.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException FE)
            {
                throw new System.Runtime.InteropServices.COMException(FE.Message);
            }
            catch (CommunicationException CE)
            {
                throw new System.Runtime.InteropServices.COMException(CE.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException TE)
            {
                throw new System.Runtime.InteropServices.COMException(TE.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The cast is inside the try block, so a pArrPrograma that is not an object[] reaches the
        /// caller as a COMException naming InvalidCastException.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] tDataIn = (object[])pArrPrograma;
                object[] tDataOut;
                com.BuscarPathProgramaArreglo(tDataIn, pStParams, pStTipUsua, pStCodUsua, out tDataOut);
                pDataOUT = tDataOut;
            }
            catch (FaultException FE)
            {
                throw new System.Runtime.InteropServices.COMException(FE.Message);
            }
            catch (CommunicationException CE)
            {
                throw new System.Runtime.InteropServices.COMException(CE.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException TE)
            {
                throw new System.Runtime.InteropServices.COMException(TE.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's integer result; pDataIN must be an object[], and a failed cast is
        /// wrapped like any other error.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] tDataIn = (object[])pDataIN;                
                return com.GenerarRMT(tDataIn);
            }
            catch (FaultException FE)
            {
                throw new System.Runtime.InteropServices.COMException(FE.Message);
            }
            catch (CommunicationException CE)
            {
                throw new System.Runtime.InteropServices.COMException(CE.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException TE)
            {
                throw new System.Runtime.InteropServices.COMException(TE.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Sends the array to the service with no result; failures are wrapped and never retried.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] tDataIn = (object[])pDataIN;
                com.AsignaEmpresa(tDataIn);
            }
            catch (FaultException FE)
            {
                throw new System.Runtime.InteropServices.COMException(FE.Message);
            }
            catch (CommunicationException CE)
            {
                throw new System.Runtime.InteropServices.COMException(CE.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException TE)
            {
                throw new System.Runtime.InteropServices.COMException(TE.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the service result and its error text. On a transport failure it reconnects and
        /// logs in again, then runs the statement once more, but not once its timeout has passed.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT,out string pStError)
        {

            // Mono reports a lost connection as a TimeoutException before the operation's timeout.
            DateTime inicio = DateTime.UtcNow;

            try
            {
                // A pDataIN that is not an object[] fails here and is reported by the last catch
                // clause, without any reconnect.
                object[] tDataIn = (object[])pDataIN;
                object[] tDataOut;
                int valor = com.EjecutarSQL(tDataIn, out tDataOut, out pStError);


                pDataOUT = tDataOut;
                return valor;

            }
            catch (FaultException FE)
            {
                throw new System.Runtime.InteropServices.COMException(FE.Message); 
            }
            catch (CommunicationException)
            {
                // The retry runs inside this catch clause, so a second failure reaches the caller
                // unwrapped.
                InicializaServer();
                // The locals from the try block are out of scope here, so the input is cast again
                // for the retry.
                object[] tDataIn = (object[])pDataIN;
                object[] tDataOut;
                int valor = com.EjecutarSQL(tDataIn, out tDataOut, out pStError);


                pDataOUT = tDataOut;
                return valor;
                
            }
            catch (TimeoutException TE)
            {
                // Once the operation's timeout has passed the server may have run the statement
                // already, so it is not run again.
                if (DateTime.UtcNow - inicio >= ((IContextChannel)com).OperationTimeout)
                {
                    throw new System.Runtime.InteropServices.COMException(TE.GetType().FullName + "  " + Message);
                }
                // Reconnects and logs in again before running the statement a second time.
                InicializaServer();
                object[] tDataIn = (object[])pDataIN;
                object[] tDataOut;
                int valor = com.EjecutarSQL(tDataIn, out tDataOut, out pStError);


                pDataOUT = tDataOut;
                return valor;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }


        }

        #endregion









        #region IDisposable Members

        /// <summary>
        /// When channel faulted
        /// </summary>
        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Releases the current channel; a channel replaced during a reconnect is not touched here.
        /// </summary>
        public void Dispose()
        {
            // com is still null when Set_Appserver was never called, and then nothing is released.
            if (com != null)
            {
                // A faulted channel is aborted because Close on a faulted WCF channel throws; in
                // any other state Close ends the session normally.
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
