// Stand-in for the remote application server, not the real one: it serves the IKFdRepfdWCF contract
// over net.tcp and answers every call from its input and the session's state; it runs no database.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KFdRepfdBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerStandIn : IKFdRepfdWCF
    {
        private readonly Dictionary<string, object> packets = new Dictionary<string, object>();
        private string user;
        private string company;

        public static ServiceHost Open(int port)
        {
            ServiceHost host = new ServiceHost(typeof(AppServerStandIn));
            host.AddServiceEndpoint(typeof(IKFdRepfdWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + port + "/IKFdRepfdWCF");
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            Open(int.Parse(args[0]));
            Console.WriteLine("AppServer stand-in listening on net.tcp://localhost:" + args[0] + "/IKFdRepfdWCF");
            Thread.Sleep(Timeout.Infinite);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            packets[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                throw new ArgumentNullException("CommandText");
            }
            RecsOut = Params.Length;
            OwnerData = string.Join("|", new object[] { CommandText }.Concat(Params));
            object packet;
            return packets.TryGetValue(ProviderName, out packet) ? packet : new byte[0];
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return string.Join("|", Data);
        }

        public object AS_GetProviderNames()
        {
            return string.Join("|", packets.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return ProviderName + "|" + OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            OwnerData = RequestType;
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            if (string.IsNullOrEmpty(CommandText))
            {
                throw new InvalidOperationException("AS_Execute: no command text for provider " + ProviderName);
            }
            OwnerData = CommandText;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = new object[0];
            pStError = "";
            if (string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "Login refused: no user given";
                return 1;
            }
            user = (string)pDataIN[0];
            pDataOUT = new object[] { user };
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Console.WriteLine("ActualizarSalidas " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = pArrPrograma.Select(code => (object)("/programas/" + code + " " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            company = (string)pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = new object[0];
            pStError = "";
            if (string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "EjecutarSQL: no statement given";
                return 1;
            }
            pDataOUT = new object[] { company, pDataIN[0] };
            return 0;
        }
    }
}
