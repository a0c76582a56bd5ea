// Does the COM client's part: mono Client.exe host[:port] service user password
namespace Client
{
    using System;
    using System.Runtime.InteropServices;
    using KNmCarnoBD;

    public static class Program
    {
        public static void Main(string[] args)
        {
            KNmCarno server = new KNmCarno();
            try
            {
                // args[0] is host[:port] and args[1] is the service name, matching what the tests
                // pass as "localhost:port" and "KNmCarnoWCF".
                server.Set_Appserver(args[0], args[1]);
                object dataOut;
                string error;
                // A rejected login does not stop the run: its result and error are only printed.
                int result = server.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
                Console.WriteLine("ProgramLogin: " + result + " " + error);

                int errorCount, recsOut;
                object ownerData = null, parameters = DBNull.Value;
                // Delta is an array of rows, each row itself an object[], because the server casts
                // it that way.
                object delta = new object[] { new object[] { 1, "Ana" }, new object[] { 2, "Luis" } };
                server.AS_ApplyUpdates("Empleados", delta, 0, out errorCount, ref ownerData);
                // Count -1 asks for every row. Rows come back as an object[] of object[], which
                // the loop below relies on.
                object[] rows = (object[])server.AS_GetRecords("Empleados", -1, out recsOut, 0, null, ref parameters, ref ownerData);
                Console.WriteLine("AS_GetRecords: " + recsOut + " rows");
                foreach (object[] row in rows) { Console.WriteLine("  " + string.Join(", ", row)); }

                Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor().ToString("yyyy-MM-dd HH:mm:ss"));
            }
            catch (COMException ex)
            {
                Console.WriteLine("COMException: " + ex.Message);
            }
            finally
            {
                // Runs in finally so that the channel is closed even after a COMException.
                server.Dispose();
            }
        }
    }
}
