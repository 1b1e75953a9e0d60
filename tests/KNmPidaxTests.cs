/*
 * Each test instance hosts AppServer on a free loopback port and points a new KNmPidax at it, and
 * xUnit builds a fresh instance per test, so every test has its own host and session. Tests log in
 * through the helpers before calls that need a session. They then check how KNmPidax hands
 * COM-style arguments (DBNull, single values, arrays) to the service and its answers back, and how
 * service faults become COMExceptions. They also check that it reconnects and logs in again after
 * the host restarts.
 */
using KNmPidaxBD;
using KNmPidaxWCF;
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

namespace KNmPidaxBD.Tests
{
    public class KNmPidaxTests : IDisposable
    {
        /// <summary>
        /// Binding to port 0 lets the OS pick an unused port; it is read back and released so
        /// AppServer.Open can bind it.
        /// </summary>
        readonly int port = FreePort();
        ServiceHost host;
        readonly KNmPidax pidax = new KNmPidax();

        public KNmPidaxTests()
        {
            host = AppServer.Open(port);
            pidax.Set_Appserver("localhost", port.ToString());
        }

        public void Dispose()
        {
            // Abort ends the host at once instead of attempting the graceful shutdown Close does.
            host.Abort();
        }

        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int free = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return free;
        }

        int Login(string user, out object dataOut, out string error)
        {
            return pidax.ProgramLogin(new object[] { user }, out dataOut, out error);
        }

        void Login()
        {
            Assert.Equal(0, Login("maria", out _, out _));
        }

        /// <summary>
        /// AppServer echoes Count into RecsOut, so 7 must come back; AppServer never reassigns its
        /// Params, so the "" asserted here is what KNmPidax itself puts in the ref argument.
        /// </summary>
        object GetRecords(object parameters, string commandText = "SELECT 1")
        {
            object ownerData = null;
            object records = pidax.AS_GetRecords("Users", 7, out int recsOut, 0, commandText, ref parameters, ref ownerData);
            Assert.Equal(7, recsOut);
            Assert.Equal("", parameters);
            return records;
        }

        [Fact]
        public void LoginAnswersAndRefusesAnEmptyUser()
        {
            Assert.Equal(0, Login("maria", out object dataOut, out string error));
            Assert.Equal(new object[] { "maria" }, (object[])dataOut);
            Assert.Equal("", error);

            Assert.Equal(1, Login("", out dataOut, out error));
            Assert.Contains("no user", error);
        }

        [Fact]
        public void GetRecordsNormalizesCommandTextAndParams()
        {
            Login();
            // AppServer prints a null as "null", so the empty fields show that neither the null
            // command text nor the DBNull parameter reached it as null.
            Assert.Equal("Users||", GetRecords(DBNull.Value, null));
            // A single value reaches the service as a one-item array; an array arrives as its
            // items, as the next line shows.
            Assert.Equal("Users|SELECT 1|5", GetRecords(5));
            Assert.Equal("Users|SELECT 1|5|a", GetRecords(new object[] { 5, "a" }));
        }

        [Fact]
        public void ApplyUpdatesGivesDBNullOrTheError()
        {
            Login();
            object ownerData = null;
            // AppServer answers null when Delta is non-empty, and the test expects that null to
            // come back as DBNull.Value; an empty Delta gives 1 error and the message.
            Assert.Equal(DBNull.Value, pidax.AS_ApplyUpdates("Users", "delta", 0, out int errors, ref ownerData));
            Assert.Equal(0, errors);

            Assert.Equal("No delta to apply for Users", pidax.AS_ApplyUpdates("Users", "", 0, out errors, ref ownerData));
            Assert.Equal(1, errors);
        }

        [Fact]
        public void OtherProviderCallsForward()
        {
            Login();
            object ownerData = "owner";
            // "Orders|" has two fields, so DBNull.Value arrives as one item that prints empty.
            Assert.Equal("Orders|", pidax.AS_DataRequest("Orders", DBNull.Value));
            Assert.Equal("Users|owner", pidax.AS_GetParams("Users", ref ownerData));
            Assert.Equal("Users|row|2|owner", pidax.AS_RowRequest("Users", "row", 2, ref ownerData));
            object parameters = 3;
            pidax.AS_Execute("Users", "DELETE", ref parameters, ref ownerData);
            Assert.Equal("Users|DELETE|3", parameters);
            // AppServer notes each provider in first-use order within the session: Orders from
            // AS_DataRequest, then Users.
            Assert.Equal("Orders,Users", pidax.AS_GetProviderNames());
        }

        [Fact]
        public void SessionCallsAnswer()
        {
            Login();
            // The host runs on this machine, so its clock is checked against local time.
            Assert.InRange(pidax.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));

            Assert.Equal(0, pidax.EjecutarSQL(new object[] { "SELECT 1", 4 }, out object rows, out string error));
            Assert.Equal(new object[] { "SELECT 1", 4 }, (object[])rows);
            Assert.Equal(1, pidax.EjecutarSQL(new object[] { "" }, out rows, out error));
            Assert.Equal("No SQL text given", error);

            pidax.AsignaEmpresa(new object[] { "ACME" });
            pidax.ActualizarSalidas("NM001");
            // The 1 is the length of the array AppServer received, so DBNull becomes one item,
            // echoed as "" after the company and program the two calls above stored in the
            // session.
            Assert.Equal(1, pidax.Generic(DBNull.Value, out object dataOut));
            Assert.Equal(new object[] { "maria", "ACME", "NM001", "" }, (object[])dataOut);

            // The path is "/" + user type + "/" + user + "/" + program + "?" + params, giving
            // "/A/maria/NM002?x=1".
            pidax.BuscarPathProgramaArreglo(new object[] { "NM002" }, "x=1", "A", "maria", out object paths);
            Assert.Equal(new object[] { "/A/maria/NM002?x=1" }, (object[])paths);
            // A lone string where an array is expected fails a cast, and the test expects that
            // failure to surface as a COMException naming it.
            var cast = Assert.Throws<COMException>(() => pidax.BuscarPathProgramaArreglo("NM002", "", "A", "maria", out paths));
            Assert.Contains("InvalidCastException", cast.Message);

            Assert.Equal(3, pidax.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void ServiceFaultBecomesCOMException()
        {
            // No login was made, so AppServer throws a FaultException, which must arrive as a
            // COMException with the same message.
            var fault = Assert.Throws<COMException>(() => pidax.GenerarRMT(new object[0]));
            Assert.Equal("A login is needed before this call", fault.Message);
        }

        [Fact]
        public void ReconnectsAndLogsInAgain()
        {
            Login();
            pidax.Set_Appserver("localhost", port.ToString());
            Login();
            // Connecting again to the same address must leave one established connection to the
            // port, not add a second.
            Assert.Equal(1, IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections()
                .Count(c => c.RemoteEndPoint.Port == port && c.State == TcpState.Established));
            host.Close();
            // A reopened host starts new sessions with no login, so the call below succeeds only
            // if KNmPidax reconnects and logs in again by itself.
            host = AppServer.Open(port);

            Assert.Equal("Users|SELECT 1|5", GetRecords(5));
            host.Close();
            host = AppServer.Open(port);

            Assert.Equal(0, pidax.EjecutarSQL(new object[] { "SELECT 1" }, out object rows, out string error));
            Assert.Equal(new object[] { "SELECT 1" }, (object[])rows);
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            Login();
            pidax.Dispose();
            // After Dispose, even a call that needs no login fails with a COMException.
            Assert.Throws<COMException>(() => pidax.BuscarFechaServidor());
        }
    }
}
