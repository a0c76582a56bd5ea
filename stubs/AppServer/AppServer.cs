// Stand-in for the application server that KNmCarno talks to: a console program that hosts the
// IKNmCarnoWCF contract over net.tcp, one service instance per session. Providers are in-memory
// tables of rows kept for the life of the process; nothing is stored anywhere else.
namespace AppServer
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;
    using System.ServiceModel.Description;
    using KNmCarnoBD.ServiceReference;

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServer : IKNmCarnoWCF
    {
        private static readonly Dictionary<string, List<object[]>> Providers = new Dictionary<string, List<object[]>>();
        private string usuario;
        private object empresa = "";
        private readonly List<string> salidas = new List<string>();

        /// <summary>Usage: mono AppServer.exe net.tcp://localhost:8523/KNmCarnoWCF</summary>
        public static void Main(string[] args)
        {
            ServiceHost host = new ServiceHost(typeof(AppServer));
            ServiceEndpoint endpoint = host.AddServiceEndpoint(typeof(IKNmCarnoWCF), new NetTcpBinding(SecurityMode.None), args[0]);
            KactusDiscovery.KnownTypesSerializer.Apply(endpoint);
            host.Open();
            Console.WriteLine("Listening on " + args[0] + "; stop with Ctrl+C.");
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        private static List<object[]> Rows(string ProviderName)
        {
            lock (Providers)
            {
                List<object[]> rows;
                if (ProviderName == null || !Providers.TryGetValue(ProviderName, out rows)) { throw new FaultException("Proveedor desconocido: " + ProviderName); }
                return rows;
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = new object[0];
            if (string.IsNullOrEmpty(pDataIN[0] as string) || string.IsNullOrEmpty(pDataIN[1] as string))
            {
                pStError = "Usuario o clave vacios";
                return 1;
            }
            usuario = (string)pDataIN[0];
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }

        /// <summary>Adds the rows of Delta to the provider, creating it on its first rows.</summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            lock (Providers)
            {
                if (!Providers.ContainsKey(ProviderName)) { Providers[ProviderName] = new List<object[]>(); }
                Providers[ProviderName].AddRange(((object[])Delta).Cast<object[]>());
            }
            ErrorCount = 0;
            return null;
        }

        /// <summary>Returns Count rows (all for -1); OwnerData shows the command and params that arrived.</summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            List<object[]> rows = Rows(ProviderName);
            object[] result = rows.Take(Count == -1 ? rows.Count : Count).ToArray<object>();
            RecsOut = result.Length;
            OwnerData = new object[] { CommandText, Params };
            return result;
        }

        /// <summary>Returns the number of rows of the provider and the data that arrived.</summary>
        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return new object[] { Rows(ProviderName).Count, Data };
        }

        public object AS_GetProviderNames()
        {
            lock (Providers) { return string.Join(",", Providers.Keys); }
        }

        /// <summary>Returns the provider's name and its number of rows.</summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return new object[] { ProviderName, Rows(ProviderName).Count };
        }

        /// <summary>Returns the row whose first value equals Row, or null.</summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Rows(ProviderName).FirstOrDefault(r => Equals(r[0], Row));
        }

        /// <summary>Params comes back as the command and the provider's number of rows.</summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Params = new object[] { CommandText, Rows(ProviderName).Count };
        }

        /// <summary>Returns the session's user, company and exits, then the input.</summary>
        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = new object[] { usuario, empresa, string.Join(",", salidas) }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            salidas.Add(pStCodProg);
        }

        /// <summary>Returns one path for each program: user type, user, program and params.</summary>
        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = pArrPrograma.Select(p => (object)(pStTipUsua + "/" + pStCodUsua + "/" + p + "?" + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            empresa = pDataIN[0];
        }

        /// <summary>Runs nothing: without a login it returns 1 and an error, else 0 with the user and the input.</summary>
        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            if (usuario == null)
            {
                pDataOUT = new object[0];
                pStError = "Sesion no iniciada";
                return 1;
            }
            pDataOUT = new object[] { usuario }.Concat(pDataIN).ToArray();
            pStError = "";
            return 0;
        }
    }
}
