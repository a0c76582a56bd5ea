using System;
using System.Runtime.InteropServices;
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
            object rows = server.AS_GetRecords("Empleados", -1, out count, 0, null, ref parameters, ref ownerData);
            Assert.Equal(new object[] { new object[] { 1, "Ana" }, new object[] { 2, "Luis" } }, rows);
            Assert.Equal(2, count);
            Assert.Equal(new object[] { "", new object[] { "" } }, ownerData);
            Assert.Equal("", parameters);

            parameters = 5;
            server.AS_GetRecords("Empleados", 1, out count, 0, "cmd", ref parameters, ref ownerData);
            Assert.Equal(1, count);
            Assert.Equal(new object[] { "cmd", new object[] { 5 } }, ownerData);
            Assert.Equal("", parameters);
        }
    }
}
