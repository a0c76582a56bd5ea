/*
 * Each test drives KNmCarno over net.tcp against an application server running as a separate
 * process. xUnit builds a new instance for each test, so every test starts its own process through
 * the stand field, and Dispose kills it, leaving no providers behind for the next test. The
 * ownerData and count fields only receive the ref and out values that the calls write. Most tests
 * log in through StandInServer.Connect, and later results echo that session's user back.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

namespace KNmCarnoBD.Tests
{
    public class KNmCarnoTests : IDisposable
    {
        private readonly StandInServer stand = new StandInServer();
        private object ownerData;
        private int count;

        public void Dispose()
        {
            stand.Dispose();
        }

        /// <summary>
        /// Writes two rows, {1, "Ana"} and {2, "Luis"}, to the provider. The server returns null
        /// from AS_ApplyUpdates, and the client is expected to hand that back as DBNull.Value.
        /// </summary>
        private void Store(KNmCarno server, string provider)
        {
            object delta = new object[] { new object[] { 1, "Ana" }, new object[] { 2, "Luis" } };
            Assert.Equal(DBNull.Value, server.AS_ApplyUpdates(provider, delta, 0, out count, ref ownerData));
        }

        [Fact]
        public void LogsInSavesAndReadsRecords()
        {
            KNmCarno server = new KNmCarno();
            server.Set_Appserver(stand.Address, "KNmCarnoWCF");
            object dataOut;
            string error;
            Assert.Equal(0, server.ProgramLogin(new object[] { "ana", "secreto" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, dataOut);

            Store(server, "Empleados");
            Assert.Equal(0, count);
            object parameters = DBNull.Value;
            // A DBNull parameter and a null command are expected to reach the server as {""} and
            // "", which the server echoes in ownerData. Count -1 takes all rows, so count is 2.
            object rows = server.AS_GetRecords("Empleados", -1, out count, 0, null, ref parameters, ref ownerData);
            Assert.Equal(new object[] { new object[] { 1, "Ana" }, new object[] { 2, "Luis" } }, rows);
            Assert.Equal(2, count);
            Assert.Equal(new object[] { "", new object[] { "" } }, ownerData);
            Assert.Equal("", parameters);

            // A plain value is expected to travel wrapped in a one-element array, so 5 arrives as
            // {5}. Count 1 makes Take(1) return only Ana's row.
            parameters = 5;
            server.AS_GetRecords("Empleados", 1, out count, 0, "cmd", ref parameters, ref ownerData);
            Assert.Equal(1, count);
            Assert.Equal(new object[] { "cmd", new object[] { 5 } }, ownerData);
            Assert.Equal("", parameters);
        }

        [Fact]
        public void RejectedLoginGivesOneAndStoppedServerGivesZero()
        {
            KNmCarno server = new KNmCarno();
            server.Set_Appserver(stand.Address, "KNmCarnoWCF");
            object dataOut;
            string error;
            Assert.Equal(1, server.ProgramLogin(new object[] { "ana", "" }, out dataOut, out error));
            Assert.Equal("Usuario o clave vacios", error);

            server = new KNmCarno();
            server.Set_Appserver(stand.Address, "KNmCarnoWCF");
            // With the process killed, ProgramLogin is expected not to throw but to return 0 with
            // a non-empty error.
            stand.Stop();
            Assert.Equal(0, server.ProgramLogin(new object[] { "ana", "secreto" }, out dataOut, out error));
            Assert.False(string.IsNullOrEmpty(error));
            // Restarts the process so that Dispose stops a running server, not the one already
            // killed.
            stand.Start();
        }

        [Fact]
        public void ProviderMetadataRequestsAndExecute()
        {
            KNmCarno server = stand.Connect();
            Store(server, "Cargos");
            // Providers live in a static dictionary of the server process, so only what this test
            // stored is listed. Contains avoids depending on order.
            Assert.Contains("Cargos", ((string)server.AS_GetProviderNames()).Split(','));
            Assert.Equal(new object[] { "Cargos", 2 }, server.AS_GetParams("Cargos", ref ownerData));
            // DBNull.Value is expected to arrive as {""}, so the result is the row count 2
            // followed by {""}. A string such as "x" is refused on the client with
            // InvalidCastException.
            Assert.Equal(new object[] { 2, new object[] { "" } }, server.AS_DataRequest("Cargos", DBNull.Value));
            Assert.Throws<InvalidCastException>(() => server.AS_DataRequest("Cargos", "x"));
            // The server matches the first value of each row, so 2 selects Luis's row.
            Assert.Equal(new object[] { 2, "Luis" }, server.AS_RowRequest("Cargos", 2, 0, ref ownerData));
            object parameters = null;
            server.AS_Execute("Cargos", "UPDATE", ref parameters, ref ownerData);
            Assert.Equal(new object[] { "UPDATE", 2 }, parameters);

            // The server's FaultException for an unknown provider is expected to surface as a
            // COMException carrying its text.
            COMException ex = Assert.Throws<COMException>(() => server.AS_GetParams("Nadie", ref ownerData));
            Assert.Contains("Proveedor desconocido: Nadie", ex.Message);
        }

        [Fact]
        public void ServiceCallsBringBackWhatTheServerComputed()
        {
            KNmCarno server = stand.Connect();
            // AsignaEmpresa and ActualizarSalidas only set fields of the per-session service
            // instance, so Generic must run on the same session to see them.
            server.AsignaEmpresa(new object[] { "E01" });
            server.ActualizarSalidas("P1");
            object dataOut;
            // Generic returns the input's length, 1, and outputs the user, the company and the
            // comma-joined exits, followed by the input.
            Assert.Equal(1, server.Generic(new object[] { "x" }, out dataOut));
            Assert.Equal(new object[] { "ana", "E01", "P1", "x" }, dataOut);
            server.Generic(DBNull.Value, out dataOut);
            Assert.Equal(new object[] { "ana", "E01", "P1", "" }, dataOut);

            // Server and test share one machine, so the server's DateTime.Now must fall within a
            // minute of the local clock.
            Assert.InRange(server.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            // Each program becomes user type/user/program?params, so A, ana, NM1 and a=1 give
            // A/ana/NM1?a=1.
            server.BuscarPathProgramaArreglo(new object[] { "NM1" }, "a=1", "A", "ana", out dataOut);
            Assert.Equal(new object[] { "A/ana/NM1?a=1" }, dataOut);
            Assert.Equal(2, server.GenerarRMT(new object[] { 1, 2 }));
            string error;
            Assert.Equal(0, server.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana", "SELECT 1" }, dataOut);
        }

        [Fact]
        public void ReconnectsLogsInAgainAndRetries()
        {
            KNmCarno server = stand.Connect("luis");
            // Keeps the value of the private com field from before the restart, so the test can
            // later check that the client closed that channel.
            object channel = typeof(KNmCarno).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(server);
            stand.Restart();
            // The restart empties the providers, so Turnos is stored through a new session on the
            // new process.
            Store(stand.Connect(), "Turnos");
            object parameters = "";
            // The old session's channel is dead, so two rows coming back means the client
            // reconnected, logged in again and repeated the call.
            object rows = server.AS_GetRecords("Turnos", -1, out count, 0, "", ref parameters, ref ownerData);
            Assert.Equal(2, ((object[])rows).Length);
            Assert.Equal(CommunicationState.Closed, ((ICommunicationObject)channel).State);

            stand.Restart();
            object dataOut;
            string error;
            // EjecutarSQL returns 1 without a login, so 0 with luis shows that the retry logged in
            // with the first login's credentials.
            Assert.Equal(0, server.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "luis", "SELECT 1" }, dataOut);
        }

        [Fact]
        public void ReconnectWithRejectedLoginIsCOMException()
        {
            KNmCarno server = stand.Connect("ana", "");
            stand.Restart();
            object parameters = "";
            // The repeated login with an empty password is rejected. Its error text, rather than a
            // provider error, is expected as the COMException message.
            COMException ex = Assert.Throws<COMException>(() => server.AS_GetRecords("Turnos", -1, out count, 0, "", ref parameters, ref ownerData));
            Assert.Equal("Usuario o clave vacios", ex.Message);
        }

        [Fact]
        public void MembersThatDoNotRetryReportAfterRestart()
        {
            KNmCarno server = stand.Connect();
            stand.Restart();
            // These members are expected not to reconnect. The message is the exception's full
            // type name, two spaces and a fixed text.
            COMException ex = Assert.Throws<COMException>(() => server.BuscarFechaServidor());
            Assert.Equal("System.TimeoutException  El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", ex.Message);

            server = stand.Connect();
            Store(server, "Cargos");
            stand.Restart();
            object parameters = null;
            Assert.Throws<COMException>(() => server.AS_Execute("Cargos", "UPDATE", ref parameters, ref ownerData));
            // After the failed AS_Execute, the next call is expected to report
            // CommunicationException instead of TimeoutException.
            ex = Assert.Throws<COMException>(() => server.BuscarFechaServidor());
            Assert.Equal("System.ServiceModel.CommunicationException  El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", ex.Message);
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            KNmCarno server = stand.Connect();
            server.Dispose();
            // After Dispose, any call is expected to fail as a COMException.
            Assert.Throws<COMException>(() => server.BuscarFechaServidor());
        }
    }
}
