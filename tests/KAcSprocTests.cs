using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;
using AppServer;
using Xunit;

namespace KAcSprocBD.Tests
{
    /// <summary>
    /// Each test opens the stand-in app server on a free loopback port and a KAcSproc logged in to
    /// it, as the COM client does.
    /// </summary>
    public class KAcSprocTests : IDisposable
    {
        /// <summary>
        /// Kept so that Restart and a second Set_Appserver reach the same endpoint.
        /// </summary>
        readonly int port;
        /// <summary>
        /// Not readonly, because Restart replaces it.
        /// </summary>
        ServiceHost host;
        readonly KAcSproc sproc = new KAcSproc();
        object dataOut;
        string error;
        object ownerData = "";
        int count;

        public KAcSprocTests()
        {
            // Port 0 lets the system pick a free port; the listener is stopped so the host can
            // bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = AppServerService.Open(port, "ana", "secreto");
            sproc.Set_Appserver("localhost", port.ToString());
            // The login is asserted here, so a refused login fails every test.
            Assert.Equal(0, sproc.ProgramLogin(new object[] { "ana", "secreto" }, out dataOut, out error));
        }

        public void Dispose()
        {
            sproc.Dispose();
            host.Abort();
        }

        /// <summary>
        /// Aborting the host drops the client's session, and the new host on the same port accepts
        /// only this password; the providers stay, since they are static.
        /// </summary>
        void Restart(string password)
        {
            host.Abort();
            host = AppServerService.Open(port, "ana", password);
        }

        object Save(string provider, params object[] rows)
        {
            return sproc.AS_ApplyUpdates(provider, rows, 0, out count, ref ownerData);
        }

        [Fact]
        public void Connect_LoginReachesTheServerOnThatHostAndPort()
        {
            Assert.Equal(new object[] { "ana" }, dataOut);
            Assert.Equal("", error);
        }

        [Fact]
        public void Login_RefusedGivesOneAndTheServerTextWithoutException()
        {
            Assert.Equal(1, sproc.ProgramLogin(new object[] { "ana", "mala" }, out dataOut, out error));
            Assert.Equal("Usuario o clave no válidos", error);
        }

        [Fact]
        public void ApplyUpdates_StoresTheRowsAndTurnsTheNullAnswerIntoDBNull()
        {
            Assert.Equal(DBNull.Value, Save("guardar", "Ana", new object[] { 1, "Luis" }));
            Assert.Equal(0, count);
            Assert.Equal(new object[] { 1, "Luis" }, sproc.AS_RowRequest("guardar", 1, 0, ref ownerData));

            // A timeout is not sent again: the stand-in holds its providers for 3 s, the channel waits
            // 1 s; then the client logs in again, as the message asks.
            ((IContextChannel)typeof(KAcSproc).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(sproc)).OperationTimeout = TimeSpan.FromSeconds(1);
            // Record.Exception keeps the exception in this variable, so it is not thrown on the
            // other thread.
            Exception timeout = null;
            Thread update = new Thread(() => timeout = Record.Exception(() => Save("tarde", "Ana")));
            lock (typeof(AppServerService).GetField("providers", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))
            {
                update.Start();
                Thread.Sleep(3000);
            }
            update.Join();
            // The expected message begins with the name of the exception type.
            Assert.StartsWith("System.TimeoutException", Assert.IsType<COMException>(timeout).Message);
            sproc.Set_Appserver("localhost", port.ToString());
            sproc.ProgramLogin(new object[] { "ana", "secreto" }, out dataOut, out error);
            // 1, not 2: the update that timed out is stored once when the lock is released, and it
            // was not sent again.
            Assert.Equal(1, sproc.AS_GetParams("tarde", ref ownerData));
        }

        [Fact]
        public void GetRecords_AnswersTheFirstRowsAndTheirCountAndResetsParams()
        {
            Save("leer", "Ana", "Luis", "Eva");
            object parameters = new object[] { 1, "a" };
            // Take(2) of the three saved rows gives Ana and Luis; the test expects Params to come
            // back as "".
            Assert.Equal(new object[] { "Ana", "Luis" }, sproc.AS_GetRecords("leer", 2, out count, 0, "SELECT", ref parameters, ref ownerData));
            Assert.Equal(2, count);
            Assert.Equal("", parameters);
        }

        [Fact]
        public void GetRecords_SendsNullCommandTextAndDBNullOrSingleParamsAsTheContractTakesThem()
        {
            Save("convertir", "Ana");
            // The contract's Params is object[] while the client's is object, so DBNull and a
            // single 5 must both be converted on the way.
            foreach (object value in new object[] { DBNull.Value, 5 })
            {
                object parameters = value;
                Assert.Equal(new object[] { "Ana" }, sproc.AS_GetRecords("convertir", -1, out count, 0, null, ref parameters, ref ownerData));
                Assert.Equal("", parameters);
            }
        }

        [Fact]
        public void GetProviderNames_ListsTheSavedProvider()
        {
            Save("nombres", "Ana");
            // Contains rather than Equal, because the static providers also hold the names saved
            // by other tests.
            Assert.Contains("nombres", ((string)sproc.AS_GetProviderNames()).Split(','));
        }

        [Fact]
        public void GetParams_AnswersTheProviderParams()
        {
            Save("parametros", "Ana", "Luis", "Eva");
            Assert.Equal(3, sproc.AS_GetParams("parametros", ref ownerData));
        }

        [Fact]
        public void RowRequest_AnswersTheRowAtThatIndex()
        {
            Save("fila", "Ana", "Luis");
            Assert.Equal("Ana", sproc.AS_RowRequest("fila", 0, 0, ref ownerData));
        }

        [Fact]
        public void DataRequest_SendsTheDataAndDBNullAsOneEmptyString()
        {
            Assert.Equal(new object[] { 1, "a" }, sproc.AS_DataRequest("datos", new object[] { 1, "a" }));
            Assert.Equal(new object[] { "" }, sproc.AS_DataRequest("datos", DBNull.Value));
        }

        [Fact]
        public void Execute_GivesBackTheParamsTheServerSet()
        {
            object parameters = "";
            sproc.AS_Execute("ejecutar", "UPDATE clientes", ref parameters, ref ownerData);
            Assert.Equal("UPDATE clientes", parameters);
        }

        [Fact]
        public void Generic_SendsTheDataAndDBNullAsOneEmptyString()
        {
            Assert.Equal(2, sproc.Generic(new object[] { 1, "a" }, out dataOut));
            Assert.Equal(new object[] { 1, "a" }, dataOut);
            Assert.Equal(1, sproc.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, dataOut);
        }

        [Fact]
        public void BuscarFechaServidor_AnswersTheServerClock()
        {
            // The server runs on this machine, so its clock must lie within a minute of the local
            // one.
            Assert.InRange(sproc.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas_RunsAndAServerFaultIsACOMExceptionWithItsMessage()
        {
            sproc.ActualizarSalidas("NM001");
            Assert.Equal("El código del programa está vacío", Assert.Throws<COMException>(() => sproc.ActualizarSalidas("")).Message);
        }

        [Fact]
        public void BuscarPathProgramaArreglo_AnswersOnePathAProgram()
        {
            sproc.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "", "A", "ana", out dataOut);
            Assert.Equal(new object[] { "/programas/NM001.exe", "/programas/NM002.exe" }, dataOut);
        }

        [Fact]
        public void GenerarRMT_AnswersTheServerResult()
        {
            Assert.Equal(3, sproc.GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void AsignaEmpresa_SetsTheSessionCompany()
        {
            sproc.AsignaEmpresa(new object[] { "EMP01" });
            // The company is kept per session, and EjecutarSQL answers the session's company
            // followed by the statement.
            sproc.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error);
            Assert.Equal("EMP01", ((object[])dataOut)[0]);
        }

        [Fact]
        public void EjecutarSQL_AnswersTheResultTheRowsAndTheErrorText()
        {
            Assert.Equal(0, sproc.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            // A fresh session's company is "", so the answer is "" followed by the statement.
            Assert.Equal(new object[] { "", "SELECT 1" }, dataOut);
            Assert.Equal("", error);
            // An empty statement gives 1, an empty array and the error text.
            Assert.Equal(1, sproc.EjecutarSQL(new object[] { "" }, out dataOut, out error));
            Assert.Equal(new object[0], dataOut);
            Assert.Equal("La sentencia está vacía", error);
        }

        [Fact]
        public void Reconnect_RetryingCallsOpenANewChannelAndReplayTheLogin()
        {
            Save("reconectar", "Ana");
            Restart("secreto");
            Assert.Equal(0, sproc.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Restart("secreto");
            object parameters = DBNull.Value;
            // Ana was saved before both restarts; she is still there because the providers are
            // static.
            Assert.Equal(new object[] { "Ana" }, sproc.AS_GetRecords("reconectar", -1, out count, 0, "", ref parameters, ref ownerData));
        }

        [Fact]
        public void Reconnect_RefusedReplayedLoginIsACOMExceptionWithTheServerText()
        {
            // The new host expects "otra", so the login that the client replays with "secreto" is
            // refused.
            Restart("otra");
            Assert.Equal("Usuario o clave no válidos", Assert.Throws<COMException>(() => sproc.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error)).Message);
        }

        [Fact]
        public void Errors_ServerFaultAndOtherFailuresAreCOMExceptions()
        {
            object parameters = "";
            Assert.Equal("No existe el proveedor nadie", Assert.Throws<COMException>(() => sproc.AS_GetRecords("nadie", -1, out count, 0, "", ref parameters, ref ownerData)).Message);
            // A string where the contract takes object[] fails before any fault from the server;
            // the test expects the message to start with the exception type's name.
            Assert.StartsWith("System.InvalidCastException  ", Assert.Throws<COMException>(() => sproc.GenerarRMT("a")).Message);
        }

        [Fact]
        public void Dispose_ClosesTheChannelAndDoesNothingBeforeSetAppserver()
        {
            // An instance that never called Set_Appserver must release without throwing.
            new KAcSproc().Dispose();
            sproc.Dispose();
            // After Dispose a call fails as a COMException naming ObjectDisposedException; the
            // fixture's Dispose then releases sproc a second time.
            Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => sproc.BuscarFechaServidor()).Message);
        }
    }
}
