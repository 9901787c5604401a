// Stand-in for the application server that serves IKGnUTLAPWCF over net.tcp.
// It keeps every provider's records in memory and answers from what it is sent.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KGnUTLAPBD.ServiceReference;

namespace AppServer
{
    // Under Mono a FaultException's text reaches the client only with IncludeExceptionDetailInFaults.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KGnUTLAPWCF : IKGnUTLAPWCF
    {
        static readonly Dictionary<string, List<object>> g_Registros = new Dictionary<string, List<object>>();

        // Tests set it so that AS_ApplyUpdates and EjecutarSQL answer this late, after their work is done.
        public static TimeSpan Demora;

        private string g_StUsuario;

        private void Validar()
        {
            if (g_StUsuario == null)
                throw new FaultException("La sesion no ha ingresado: llame primero a ProgramLogin");
        }

        private List<object> Registros(string pStProveedor)
        {
            Validar();
            List<object> lLstRegistros;
            if (!g_Registros.TryGetValue(pStProveedor ?? "", out lLstRegistros))
                g_Registros[pStProveedor ?? ""] = lLstRegistros = new List<object>();
            return lLstRegistros;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            lock (g_Registros)
                Registros(ProviderName).Add(Delta);
            System.Threading.Thread.Sleep(Demora);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            lock (g_Registros)
            {
                var lLstRegistros = Registros(ProviderName);
                var arrRegistros = (Count == -1 ? lLstRegistros : lLstRegistros.Take(Count)).ToArray();
                RecsOut = arrRegistros.Length;
                return string.Join("\n", arrRegistros);
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Validar();
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            lock (g_Registros)
            {
                Validar();
                return string.Join(",", g_Registros.Where(r => r.Value.Count > 0).Select(r => r.Key));
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            lock (g_Registros)
                return Registros(ProviderName).Count;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            lock (g_Registros)
                return Registros(ProviderName)[Convert.ToInt32(Row)];
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            lock (g_Registros)
            {
                var lLstRegistros = Registros(ProviderName);
                Params = lLstRegistros.Count;
                lLstRegistros.Clear();
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = null;
            pStError = "";
            string lStUsuario = Convert.ToString(pDataIN[0]);
            if (lStUsuario == "")
            {
                pStError = "Usuario o clave no validos";
                return 1;
            }
            g_StUsuario = lStUsuario;
            pDataOUT = new object[] { lStUsuario };
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Validar();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Validar();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Validar();
            Console.WriteLine("ActualizarSalidas " + g_StUsuario + ": " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Validar();
            pDataOUT = pArrPrograma.Select(p => (object)(p + ".exe")).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Validar();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Validar();
            Console.WriteLine("AsignaEmpresa " + g_StUsuario + ": " + string.Join(",", pDataIN));
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Validar();
            pDataOUT = null;
            pStError = "";
            if (Convert.ToString(pDataIN[0]) == "")
            {
                pStError = "La sentencia SQL esta vacia";
                return 1;
            }
            pDataOUT = pDataIN;
            System.Threading.Thread.Sleep(Demora);
            return 0;
        }
    }

    public static class Program
    {
        public static ServiceHost Abrir(int pIntPuerto)
        {
            var lObjHost = new ServiceHost(typeof(KGnUTLAPWCF));
            lObjHost.AddServiceEndpoint(typeof(IKGnUTLAPWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + pIntPuerto + "/IKGnUTLAPWCF");
            lObjHost.Open();
            return lObjHost;
        }

        public static void Main(string[] args)
        {
            var lObjHost = Abrir(int.Parse(args[0]));
            Console.WriteLine("AppServer escuchando en net.tcp://localhost:" + args[0] + "/IKGnUTLAPWCF");
            while (Console.ReadLine() != null)
            {
            }
            lObjHost.Close();
        }
    }
}
