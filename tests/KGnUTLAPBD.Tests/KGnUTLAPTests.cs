using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

namespace KGnUTLAPBD.Tests
{
    /// <summary>
    /// Calls KGnUTLAP as the Delphi client does, against the stand-in application server hosted in-process.
    /// </summary>
    public class KGnUTLAPTests : IDisposable
    {
        private readonly int g_IntPuerto;
        private ServiceHost g_ObjHost;

        public KGnUTLAPTests()
        {
            // Port 0 lets the OS pick a free port. The listener is stopped at once so the
            // ServiceHost can bind that port, and ReiniciarServidor reuses it.
            var lObjSocket = new TcpListener(IPAddress.Loopback, 0);
            lObjSocket.Start();
            g_IntPuerto = ((IPEndPoint)lObjSocket.LocalEndpoint).Port;
            lObjSocket.Stop();
            g_ObjHost = AppServer.Program.Abrir(g_IntPuerto);
        }

        public void Dispose()
        {
            g_ObjHost.Abort();
            // Demora is static, so without this reset a delay set by Demorar would carry over to
            // every later test in the process.
            AppServer.KGnUTLAPWCF.Demora = TimeSpan.Zero;
        }

        private KGnUTLAP Crear()
        {
            var lObjCom = new KGnUTLAP();
            lObjCom.Set_Appserver("localhost", g_IntPuerto.ToString());
            return lObjCom;
        }

        private KGnUTLAP Conectar(string pStUsuario)
        {
            object lObjSalida;
            string lStError;
            var lObjCom = Crear();
            // The login result is ignored, so Conectar("") gives a client whose login failed,
            // which the last test relies on.
            lObjCom.ProgramLogin(new object[] { pStUsuario, "clave" }, out lObjSalida, out lStError);
            return lObjCom;
        }

        private void ReiniciarServidor()
        {
            // The server keeps the logged-in user per session, so reopening the host drops every
            // login. The records live in a static dictionary and survive, which is why each test
            // uses its own provider name.
            g_ObjHost.Close();
            g_ObjHost = AppServer.Program.Abrir(g_IntPuerto);
        }

        // The server answers after the channel's timeout, with the call's work already done.
        private static void Demorar(KGnUTLAP pObjCom)
        {
            AppServer.KGnUTLAPWCF.Demora = TimeSpan.FromSeconds(2);
            // This reads KGnUTLAP's private field "com" by reflection. If that field is renamed,
            // GetField returns null and the next call throws.
            var lObjCanal = (IContextChannel)typeof(KGnUTLAP).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(pObjCom);
            // A client timeout of 1 s against a server delay of 2 s makes the call fail on the
            // client after the server has already done its work.
            lObjCanal.OperationTimeout = TimeSpan.FromSeconds(1);
        }

        [Fact]
        public void ProgramLogin_IngresaOFallaConElTextoDeError()
        {
            object lObjSalida;
            string lStError;

            Assert.Equal(0, Crear().ProgramLogin(new object[] { "ana", "clave" }, out lObjSalida, out lStError));
            Assert.Equal(new object[] { "ana" }, (object[])lObjSalida);

            Assert.Equal(1, Crear().ProgramLogin(new object[] { "", "clave" }, out lObjSalida, out lStError));
            Assert.Equal("Usuario o clave no validos", lStError);
        }

        [Fact]
        public void AS_ApplyUpdates_YAS_GetRecords_DevuelvenLosRegistros()
        {
            var lObjCom = Conectar("ana");
            int lIntErrores;
            int lIntRegistros;
            object lObjOwner = null;
            object lObjParams = DBNull.Value;

            // The server returns null here, and KGnUTLAP is expected to hand it back as
            // DBNull.Value.
            Assert.Equal(DBNull.Value, lObjCom.AS_ApplyUpdates("Cargos", "1;Gerente", -1, out lIntErrores, ref lObjOwner));
            Assert.Equal(0, lIntErrores);
            lObjCom.AS_ApplyUpdates("Cargos", "2;Analista", -1, out lIntErrores, ref lObjOwner);

            // Both deltas come back in insertion order, joined by "\n". The DBNull.Value passed in
            // Params is expected back as an empty string.
            Assert.Equal("1;Gerente\n2;Analista", lObjCom.AS_GetRecords("Cargos", -1, out lIntRegistros, 0, null, ref lObjParams, ref lObjOwner));
            Assert.Equal(2, lIntRegistros);
            Assert.Equal("", lObjParams);

            Demorar(lObjCom);
            Assert.Throws<COMException>(() => lObjCom.AS_ApplyUpdates("Turnos", "Noche", -1, out lIntErrores, ref lObjOwner));
            // The update that timed out was still stored on the server, so this read finds
            // "Noche".
            Assert.Equal("Noche", lObjCom.AS_GetRecords("Turnos", -1, out lIntRegistros, 0, null, ref lObjParams, ref lObjOwner));
        }

        [Fact]
        public void LlamadasDelProveedor()
        {
            var lObjCom = Conectar("ana");
            int lIntErrores;
            object lObjOwner = null;
            object lObjParams = null;
            lObjCom.AS_ApplyUpdates("Sedes", "Bogota", -1, out lIntErrores, ref lObjOwner);
            lObjCom.AS_ApplyUpdates("Sedes", "Cali", -1, out lIntErrores, ref lObjOwner);

            // Provider names are shared by every test, so the check is only that "Sedes" is among
            // them.
            Assert.Contains("Sedes", ((string)lObjCom.AS_GetProviderNames()).Split(','));
            Assert.Equal(2, lObjCom.AS_GetParams("Sedes", ref lObjOwner));
            // Row is a zero-based index, so 1 selects the second delta, "Cali".
            Assert.Equal("Cali", lObjCom.AS_RowRequest("Sedes", 1, 0, ref lObjOwner));
            Assert.Equal("a,b", lObjCom.AS_DataRequest("Sedes", new object[] { "a", "b" }));
            Assert.Equal("", lObjCom.AS_DataRequest("Sedes", DBNull.Value));

            // Params receives the provider's record count, 2, before the list is emptied, so
            // GetParams then reports 0.
            lObjCom.AS_Execute("Sedes", "", ref lObjParams, ref lObjOwner);
            Assert.Equal(2, lObjParams);
            Assert.Equal(0, lObjCom.AS_GetParams("Sedes", ref lObjOwner));
        }

        [Fact]
        public void OperacionesDelServidor()
        {
            var lObjCom = Conectar("ana");
            object lObjSalida;
            string lStError;

            // DBNull.Value is expected to arrive as a one-element array holding "", so Generic
            // returns length 1.
            Assert.Equal(1, lObjCom.Generic(DBNull.Value, out lObjSalida));
            Assert.Equal(new object[] { "" }, (object[])lObjSalida);
            Assert.Equal(2, lObjCom.Generic(new object[] { "x", 5 }, out lObjSalida));
            Assert.Equal(new object[] { "x", 5 }, (object[])lObjSalida);

            Assert.InRange(lObjCom.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            lObjCom.BuscarPathProgramaArreglo(new object[] { "KNmEmple" }, "", "U", "ana", out lObjSalida);
            Assert.Equal(new object[] { "KNmEmple.exe" }, (object[])lObjSalida);
            Assert.Equal(3, lObjCom.GenerarRMT(new object[] { 1, 2, 3 }));

            // The server runs in this process, so what it writes to the console is captured here.
            // The finally block restores the console even if a call throws.
            var lObjAnterior = Console.Out;
            var lObjConsola = new StringWriter();
            Console.SetOut(lObjConsola);
            try
            {
                lObjCom.ActualizarSalidas("KNmEmple");
                lObjCom.AsignaEmpresa(new object[] { "420" });
            }
            finally
            {
                Console.SetOut(lObjAnterior);
            }
            Assert.Contains("ana: KNmEmple", lObjConsola.ToString());
            Assert.Contains("ana: 420", lObjConsola.ToString());

            Assert.Equal(0, lObjCom.EjecutarSQL(new object[] { "SELECT NOM_EMPL FROM EMPLEADOS WHERE COD_EMPL = :COD", "7" }, out lObjSalida, out lStError));
            // EjecutarSQL echoes its input, so index 1 is the parameter value "7".
            Assert.Equal("7", ((object[])lObjSalida)[1]);
            Assert.Equal(1, lObjCom.EjecutarSQL(new object[] { "" }, out lObjSalida, out lStError));
            Assert.Equal("La sentencia SQL esta vacia", lStError);
        }

        [Fact]
        public void UnFalloDelServidorYUnCanalCerradoLleganComoCOMException()
        {
            object lObjSalida;
            // A session that never logged in gets the server's fault, expected as a COMException
            // with the same text.
            var lObjError = Assert.Throws<COMException>(() => Crear().Generic(new object[] { "x" }, out lObjSalida));
            Assert.Equal("La sesion no ha ingresado: llame primero a ProgramLogin", lObjError.Message);

            var lObjCom = Conectar("ana");
            lObjCom.Dispose();
            lObjError = Assert.Throws<COMException>(() => lObjCom.GenerarRMT(new object[] { 1 }));
            Assert.Contains("ObjectDisposedException", lObjError.Message);
        }

        [Fact]
        public void TrasPerderElServidorReconectaEIngresaDeNuevo()
        {
            object lObjSalida;
            string lStError;

            int lIntRegistros;
            object lObjParams = null;
            object lObjOwner = null;

            var lObjCom = Conectar("ana");
            ReiniciarServidor();
            // The old session lost its login in the restart. An empty result instead of a fault
            // shows the client reconnected and logged in again.
            Assert.Equal("", lObjCom.AS_GetRecords("Feriados", -1, out lIntRegistros, 0, null, ref lObjParams, ref lObjOwner));

            Demorar(lObjCom);
            Assert.Throws<COMException>(() => lObjCom.EjecutarSQL(new object[] { "INSERT 1" }, out lObjSalida, out lStError));

            var lObjSinUsuario = Conectar("");
            ReiniciarServidor();
            // Logging in again with the empty user fails after the restart, and that error text is
            // expected as the COMException message.
            var lObjError = Assert.Throws<COMException>(() => lObjSinUsuario.EjecutarSQL(new object[] { "SELECT 1" }, out lObjSalida, out lStError));
            Assert.Equal("Usuario o clave no validos", lObjError.Message);
        }
    }
}
