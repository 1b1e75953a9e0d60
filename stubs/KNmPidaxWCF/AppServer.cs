// Stand-in for the application server, which can't be had here: a plain net.tcp host of
// IKNmPidaxWCF whose answers are computed from each call's arguments and what its session kept.
using KNmPidaxBD.ServiceReference;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;

namespace KNmPidaxWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServer : IKNmPidaxWCF
    {
        string user;
        string company;
        string lastProgram;
        readonly List<string> providers = new List<string>();

        static void Main(string[] args)
        {
            Open(int.Parse(args[0]));
            Console.WriteLine("KNmPidaxWCF stand-in listening on net.tcp://localhost:" + args[0] + "/KNmPidaxWCF");
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Open(int port)
        {
            var host = new ServiceHost(typeof(AppServer));
            host.AddServiceEndpoint(typeof(IKNmPidaxWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + port + "/KNmPidaxWCF");
            host.Open();
            return host;
        }

        /// <summary>Checks the session's login and notes the provider it names.</summary>
        void LoggedIn(string providerName = null)
        {
            if (user == null)
                throw new FaultException("A login is needed before this call");
            if (providerName != null && !providers.Contains(providerName))
                providers.Add(providerName);
        }

        /// <summary>A text of what a call received, its values joined by "|", a null shown as "null".</summary>
        static string Text(IEnumerable<object> values)
        {
            return string.Join("|", values.Select(v => v ?? "null"));
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            LoggedIn(ProviderName);
            ErrorCount = string.IsNullOrEmpty(Convert.ToString(Delta)) ? 1 : 0;
            return ErrorCount == 0 ? null : "No delta to apply for " + ProviderName;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            LoggedIn(ProviderName);
            RecsOut = Count;
            return Text(new object[] { ProviderName, CommandText }.Concat(Params));
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            LoggedIn(ProviderName);
            return Text(new object[] { ProviderName }.Concat(Data));
        }

        public object AS_GetProviderNames()
        {
            LoggedIn();
            return string.Join(",", providers);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            LoggedIn(ProviderName);
            return Text(new[] { ProviderName, OwnerData });
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            LoggedIn(ProviderName);
            return Text(new[] { ProviderName, Row, RequestType, OwnerData });
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            LoggedIn(ProviderName);
            Params = Text(new[] { ProviderName, CommandText, Params });
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string name = pDataIN != null && pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            pDataOUT = new object[0];
            if (name == "")
            {
                pStError = "Login refused: no user given";
                return 1;
            }
            user = name;
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            LoggedIn();
            pDataOUT = new object[] { user, company, lastProgram }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            LoggedIn();
            lastProgram = pStCodProg;
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            LoggedIn();
            pDataOUT = pArrPrograma.Select(p => (object)("/" + pStTipUsua + "/" + pStCodUsua + "/" + p + "?" + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            LoggedIn();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            LoggedIn();
            company = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            LoggedIn();
            if (string.IsNullOrEmpty(Convert.ToString(pDataIN[0])))
            {
                pDataOUT = new object[0];
                pStError = "No SQL text given";
                return 1;
            }
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }
    }
}
