// Does the Delphi MIDAS client's part: creates KGnUTLAP, as the client does through
// its ProgId KGnUTLAPBD.KGnUTLAP, and calls it. Started as: mono Client.exe HOST PORT USER PASSWORD
using System;
using KGnUTLAPBD;

namespace Client
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            object lObjSalida;
            string lStError;
            int lIntErrores;
            int lIntRegistros;
            object lObjOwner = null;
            // DBNull.Value goes by ref into AS_GetRecords and may be replaced by the call.
            object lObjParams = DBNull.Value;

            var lObjCom = new KGnUTLAP();
            // Host and port of the net.tcp application server; this comes before login so the
            // calls below have an endpoint to use.
            lObjCom.Set_Appserver(args[0], args[1]);
            // A result of 1 means the login failed, and lStError then holds the reason. Later
            // calls on a session that never logged in are refused.
            if (lObjCom.ProgramLogin(new object[] { args[2], args[3] }, out lObjSalida, out lStError) == 1)
            {
                Console.WriteLine("ProgramLogin: " + lStError);
                return 1;
            }
            // On success lObjSalida holds an object array.
            Console.WriteLine("ProgramLogin: " + string.Join(",", (object[])lObjSalida));
            Console.WriteLine("BuscarFechaServidor: " + lObjCom.BuscarFechaServidor());

            lObjCom.AS_ApplyUpdates("Empleados", "1;Ana Perez", -1, out lIntErrores, ref lObjOwner);
            Console.WriteLine("AS_ApplyUpdates: ErrorCount " + lIntErrores);
            lObjCom.AS_ApplyUpdates("Empleados", "2;Luis Gomez", -1, out lIntErrores, ref lObjOwner);
            Console.WriteLine("AS_ApplyUpdates: ErrorCount " + lIntErrores);
            Console.WriteLine("AS_GetProviderNames: " + lObjCom.AS_GetProviderNames());

            // A Count of -1 asks for every record of the provider. The records come back
            // newline-separated, so they are joined with " | " to fit on one line.
            object lObjRegistros = lObjCom.AS_GetRecords("Empleados", -1, out lIntRegistros, 0, "", ref lObjParams, ref lObjOwner);
            Console.WriteLine("AS_GetRecords: " + lIntRegistros + " registros: " + ((string)lObjRegistros).Replace("\n", " | "));

            // The array holds the statement first, then the value for its :COD_EMPL parameter.
            int lIntResultado = lObjCom.EjecutarSQL(new object[] { "SELECT NOM_EMPL FROM EMPLEADOS WHERE COD_EMPL = :COD_EMPL", "1" }, out lObjSalida, out lStError);
            Console.WriteLine("EjecutarSQL: " + lIntResultado + " " + string.Join(" ", (object[])lObjSalida));

            // This closes the channel, and calls made after it fail.
            lObjCom.Dispose();
            Console.WriteLine("Dispose: canal cerrado");
            return 0;
        }
    }
}
