using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

namespace KCoRencuBD.Tests
{
    /// <summary>
    /// The fixture is built once for the class, and xUnit runs one class's tests one after another,
    /// so a Restart in one test does not cut into another test's calls.
    /// </summary>
    public class KCoRencuTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer stand;

        public KCoRencuTests(StandInServer stand)
        {
            this.stand = stand;
        }

        [Fact]
        public void SetAppserverReachesTheServer()
        {
            KCoRencu server = new KCoRencu();
            server.Set_Appserver("localhost:" + stand.Port, "KCoRencuWCF");
            COMException ex = Assert.Throws<COMException>(() => server.BuscarFechaServidor());
            Assert.Equal("The session is not logged in", ex.Message);
        }

        [Fact]
        public void ProgramLoginReturnsTheServersAnswer()
        {
            KCoRencu server = new KCoRencu();
            server.Set_Appserver("localhost:" + stand.Port, "KCoRencuWCF");
            Assert.Equal(0, server.ProgramLogin(new object[] { "ana", "secret" }, out object dataOut, out string error));
            Assert.Equal("ana", ((object[])dataOut)[0]);
            Assert.Equal("", error);

            Assert.Equal(1, server.ProgramLogin(new object[] { "ana", "" }, out dataOut, out error));
            Assert.Equal("Login refused: the password is missing", error);
        }

        [Fact]
        public void ProgramLoginWithNothingListeningFailsWithTheError()
        {
            KCoRencu server = new KCoRencu();
            server.Set_Appserver("localhost:1", "KCoRencuWCF");
            // With nothing listening on port 1 the login gives code 1, the int 0 as its data and
            // an error text, rather than throwing.
            Assert.Equal(1, server.ProgramLogin(new object[] { "ana", "secret" }, out object dataOut, out string error));
            Assert.Equal(0, dataOut);
            Assert.NotEmpty(error);
            // The replayed login fails the same way, so the call is not repeated.
            COMException ex = Assert.Throws<COMException>(() => server.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
            // The exception text is expected to name the endpoint that could not be reached.
            Assert.Contains("localhost:1", ex.Message);
        }

        [Fact]
        public void GenericSendsItsInputAndDBNullAsAnEmptyString()
        {
            KCoRencu server = stand.Connect();
            Assert.Equal(2, server.Generic(new object[] { "a", 7 }, out object dataOut));
            Assert.Equal(new object[] { "a", 7 }, dataOut);
            // DBNull.Value is expected to reach the server as [""], one element, hence 1.
            Assert.Equal(1, server.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, dataOut);
        }

        [Fact]
        public void BuscarFechaServidorReturnsTheServersDate()
        {
            // A one-minute window either side absorbs the time between the two clock readings;
            // both processes read the same machine's clock.
            Assert.InRange(stand.Connect().BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidasAndAsignaEmpresaReachTheServer()
        {
            KCoRencu server = stand.Connect();
            server.ActualizarSalidas("P17");
            server.AsignaEmpresa(new object[] { "E05", "x" });
            Assert.Contains("ActualizarSalidas \"P17\"", stand.Lines);
            Assert.Contains("AsignaEmpresa [\"E05\", \"x\"]", stand.Lines);
        }

        [Fact]
        public void BuscarPathProgramaArregloReturnsAPathPerProgram()
        {
            stand.Connect().BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "/opt/k", "A", "ana", out object dataOut);
            Assert.Equal(new object[] { "/opt/k/P1", "/opt/k/P2" }, dataOut);
        }

        [Fact]
        public void GenerarRMTReturnsTheServersCode()
        {
            Assert.Equal(2, stand.Connect().GenerarRMT(new object[] { "r1", "r2" }));
        }

        [Fact]
        public void EjecutarSQLReturnsCodeDataAndError()
        {
            KCoRencu server = stand.Connect();
            Assert.Equal(0, server.EjecutarSQL(new object[] { "select 1", 5 }, out object dataOut, out string error));
            Assert.Equal(new object[] { "select 1", 5 }, dataOut);
            Assert.Equal(1, server.EjecutarSQL(new object[] { "", 5 }, out dataOut, out error));
            Assert.Equal("The statement is empty", error);
        }

        [Fact]
        public void NonArrayInputRaisesInvalidCast()
        {
            // Passing a string where the contract takes object[] is expected to fail with a
            // COMException whose text names InvalidCastException.
            COMException ex = Assert.Throws<COMException>(() => stand.Connect().EjecutarSQL("select 1", out object dataOut, out string error));
            Assert.Contains("InvalidCastException", ex.Message);
        }

        [Fact]
        public void ProviderReadsReturnTheServersAnswer()
        {
            KCoRencu server = stand.Connect();
            object owner = "o";
            server.AS_ApplyUpdates("prov", new object[] { 1, "a" }, 0, out int errors, ref owner);
            // Each Connect opens its own session, and this session stored only "prov".
            Assert.Equal(new object[] { "prov" }, server.AS_GetProviderNames());
            Assert.Equal("o", server.AS_GetParams("prov", ref owner));
            Assert.Equal("row", server.AS_RowRequest("prov", "row", 0, ref owner));
            Assert.Equal(new object[] { "d", 2 }, server.AS_DataRequest("prov", new object[] { "d", 2 }));
            object parameters = new object[] { "p", 3 };
            Assert.Equal(new object[] { 1, "a" }, server.AS_GetRecords("prov", -1, out int recs, 0, "q", ref parameters, ref owner));
            Assert.Equal(1, recs);
            Assert.Equal("", parameters);
        }

        [Fact]
        public void ProviderCallsSendDBNullAsAnEmptyString()
        {
            KCoRencu server = stand.Connect();
            object owner = "o";
            server.AS_ApplyUpdates("nulls", "d", 0, out int errors, ref owner);
            Assert.Equal(new object[] { "" }, server.AS_DataRequest("nulls", DBNull.Value));
            object parameters = DBNull.Value;
            server.AS_GetRecords("nulls", -1, out int recs, 0, null, ref parameters, ref owner);
            Assert.Contains("AS_GetRecords \"nulls\" \"\" [\"\"]", stand.Lines);
            Assert.Equal("", parameters);
        }

        [Fact]
        public void ProviderWritesReachTheServer()
        {
            KCoRencu server = stand.Connect();
            object owner = "o";
            Assert.Equal(DBNull.Value, server.AS_ApplyUpdates("w", new object[] { "x", 1 }, 0, out int errors, ref owner));
            Assert.Equal(0, errors);
            object parameters = new object[] { "p", 1 };
            server.AS_Execute("w", "update t", ref parameters, ref owner);
            // AS_Execute returns nothing, so its printed line is the proof it reached the server.
            Assert.Contains("AS_Execute \"w\" \"update t\"", stand.Lines);
        }

        [Fact]
        public void AServerFaultReachesTheCallerWithItsText()
        {
            object owner = "o";
            COMException ex = Assert.Throws<COMException>(() => stand.Connect().AS_GetParams("missing", ref owner));
            Assert.Equal("Unknown provider missing", ex.Message);
        }

        [Fact]
        public void AfterARestartTheRetryingCallsLogInAgain()
        {
            KCoRencu sql = stand.Connect();
            KCoRencu records = stand.Connect();
            stand.Restart();
            // The old session is gone, so this success shows EjecutarSQL got through on a new
            // session once the login was sent again.
            Assert.Equal(0, sql.EjecutarSQL(new object[] { "select 2", "b" }, out object dataOut, out string error));
            Assert.Equal(new object[] { "select 2", "b" }, dataOut);
            // The new session holds no provider: its fault, and not "not logged in", is the answer
            // to the repeated call once the login was replayed.
            object parameters = "p", owner = "o";
            // Unlike the other cases, the fault after a replayed login is expected as a
            // FaultException, not a COMException.
            FaultException fault = Assert.Throws<FaultException>(() => records.AS_GetRecords("prov", -1, out int recs, 0, "q", ref parameters, ref owner));
            Assert.Equal("Unknown provider prov", fault.Message);
        }

        [Fact]
        public void AfterARestartTheOtherCallsRaiseCOMException()
        {
            KCoRencu server = stand.Connect();
            KCoRencu execute = stand.Connect();
            stand.Restart();
            // Generic does not log in again: it fails with the fixed message.
            COMException ex = Assert.Throws<COMException>(() => server.Generic(new object[] { "a", "b" }, out object dataOut));
            Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", ex.Message);
            // The new server process never printed the call, so it was not sent.
            Assert.DoesNotContain("Generic [\"a\", \"b\"]", stand.Lines);
            object parameters = "p", owner = "o";
            Assert.Throws<COMException>(() => execute.AS_Execute("w", "update t", ref parameters, ref owner));
        }

        [Fact]
        public void AReplayedLoginThatIsRefusedRaisesTheServersText()
        {
            KCoRencu server = new KCoRencu();
            server.Set_Appserver("localhost:" + stand.Port, "KCoRencuWCF");
            // This login is refused, yet its credentials are expected to be replayed after the
            // restart, and refused again with the same text.
            server.ProgramLogin(new object[] { "ana", "" }, out object dataOut, out string error);
            stand.Restart();
            COMException ex = Assert.Throws<COMException>(() => server.EjecutarSQL(new object[] { "select 3", 1 }, out dataOut, out error));
            Assert.Equal("Login refused: the password is missing", ex.Message);
        }

        [Fact]
        public void DisposeClosesTheChannelOrAbortsItWhenFaulted()
        {
            KCoRencu closed = stand.Connect();
            KCoRencu faulted = stand.Connect();
            closed.Dispose();
            Assert.Throws<COMException>(() => closed.BuscarFechaServidor());
            stand.Restart();
            Assert.Throws<COMException>(() => faulted.BuscarFechaServidor());
            // A second call on the faulted channel must fail the same way, and the Dispose that
            // follows must not throw, or the test fails.
            Assert.Throws<COMException>(() => faulted.BuscarFechaServidor());
            faulted.Dispose();
        }
    }
}
