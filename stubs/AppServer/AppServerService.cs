// Stand-in for the application server, which can't be had here: it hosts IKAcSprocWCF on
// net.tcp://localhost:<port>/KAcSprocWCF and answers each operation from its input. One instance
// per session keeps the logged-in user and the assigned company; the providers are shared.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KactusDiscovery;
using KAcSprocBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IKAcSprocWCF
    {
        static string g_user;
        static string g_password;
        static readonly Dictionary<string, List<object>> providers = new Dictionary<string, List<object>>();

        string user;
        object company = "";

        public static ServiceHost Open(int port, string user, string password)
        {
            g_user = user;
            g_password = password;
            ServiceHost host = new ServiceHost(typeof(AppServerService));
            KnownTypesBehavior.Apply(host.AddServiceEndpoint(typeof(IKAcSprocWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/KAcSprocWCF").Contract);
            host.Open();
            return host;
        }

        void Check()
        {
            if (user == null)
            {
                throw new FaultException("No ha iniciado sesión");
            }
        }

        // Callers hold the lock on providers.
        List<object> Provider(string ProviderName)
        {
            Check();
            if (!providers.ContainsKey(ProviderName))
            {
                throw new FaultException("No existe el proveedor " + ProviderName);
            }
            return providers[ProviderName];
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            if (pDataIN.Length == 2 && g_user.Equals(pDataIN[0]) && g_password.Equals(pDataIN[1]))
            {
                user = g_user;
                pDataOUT = new object[] { user };
                pStError = "";
                return 0;
            }
            pDataOUT = new object[0];
            pStError = "Usuario o clave no válidos";
            return 1;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Check();
            lock (providers)
            {
                if (!providers.ContainsKey(ProviderName))
                {
                    providers[ProviderName] = new List<object>();
                }
                providers[ProviderName].AddRange((object[])Delta);
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            lock (providers)
            {
                List<object> rows = Provider(ProviderName);
                object[] records = (Count == -1 ? rows : rows.Take(Count)).ToArray();
                RecsOut = records.Length;
                return records;
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Check();
            return Data;
        }

        public object AS_GetProviderNames()
        {
            Check();
            lock (providers)
            {
                return string.Join(",", providers.Keys);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            lock (providers)
            {
                return Provider(ProviderName).Count;
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            lock (providers)
            {
                return Provider(ProviderName)[Convert.ToInt32(Row)];
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Check();
            Params = CommandText;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Check();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Check();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Check();
            if (string.IsNullOrEmpty(pStCodProg))
            {
                throw new FaultException("El código del programa está vacío");
            }
            Console.WriteLine("ActualizarSalidas " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Check();
            pDataOUT = pArrPrograma.Select(programa => (object)("/programas/" + programa + ".exe")).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Check();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Check();
            company = pDataIN[0];
            Console.WriteLine("AsignaEmpresa " + company);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Check();
            string sentencia = Convert.ToString(pDataIN[0]);
            if (sentencia == "")
            {
                pDataOUT = new object[0];
                pStError = "La sentencia está vacía";
                return 1;
            }
            pDataOUT = new object[] { company, sentencia };
            pStError = "";
            return 0;
        }
    }
}
