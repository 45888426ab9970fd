/*
 * GatewayFixture starts the gateway server under Mono once for the test class, on a free loopback
 * port, and waits for its "listening" line before any test runs. Each test builds KNmRdega clients
 * pointed at that port, mostly through Connect, which logs in. The tests then check what each
 * member returns or the COMException it raises. The fixture keeps the server's standard output so
 * a test can see calls that return nothing. Its Stop and Start replace the server process on the
 * same port, which lets a test lose the connection on purpose.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using KNmRdegaBD;
using Xunit;

/// <summary>Runs the stand-in gateway server under Mono on a free loopback port.</summary>
public sealed class GatewayFixture : IDisposable
{
    public readonly string Port;
    public readonly List<string> Output = new();
    private Process server;

    public GatewayFixture()
    {
        // Port 0 lets the system pick a free port; the listener only reads which one and is
        // stopped so the server can bind it.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
        listener.Stop();
        Start();
    }

    public void Start()
    {
        var ready = new ManualResetEventSlim();
        // The server's path comes from the test assembly's AssemblyMetadata attribute, and the
        // port is its only argument. Start runs again after Stop and reuses Port, so existing
        // clients keep a valid address.
        server = Process.Start(new ProcessStartInfo("mono", typeof(GatewayFixture).Assembly.GetCustomAttribute<AssemblyMetadataAttribute>().Value + " " + Port) { RedirectStandardOutput = true });
        server.OutputDataReceived += (_, e) =>
        {
            // Test threads read Output while this handler runs on another thread, hence the lock;
            // a null line, which comes when the stream ends, is stored as "".
            lock (Output) Output.Add(e.Data ?? "");
            if (e.Data?.StartsWith("listening") == true) ready.Set();
        };
        server.BeginOutputReadLine();
        // Waits at most 30 seconds; if the line never comes, the fixture fails, and with it every
        // test in the class.
        Assert.True(ready.Wait(30000), "the stand-in server did not start");
    }

    public void Stop()
    {
        server.Kill();
        server.WaitForExit();
    }

    public void Dispose() => Stop();
}

public class GatewayTests : IClassFixture<GatewayFixture>
{
    private readonly GatewayFixture gateway;

    public GatewayTests(GatewayFixture gateway) => this.gateway = gateway;

    private KNmRdega Connect(string user = "ana")
    {
        var server = new KNmRdega();
        server.Set_Appserver("127.0.0.1", gateway.Port);
        // Fails the calling test at once if login is refused; the user varies so tests can find it
        // in results.
        Assert.Equal(0, server.ProgramLogin(new object[] { user, "secreto" }, out _, out _));
        return server;
    }

    [Fact]
    public void ProgramLoginReturnsTheUserOrTheReason()
    {
        using var server = new KNmRdega();
        server.Set_Appserver("127.0.0.1", gateway.Port);
        Assert.Equal(0, server.ProgramLogin(new object[] { "ana", "secreto" }, out object dataOut, out _));
        Assert.Equal(new object[] { "ana" }, dataOut);
        Assert.Equal(1, server.ProgramLogin(new object[] { "ana", "" }, out _, out string error));
        Assert.NotEmpty(error);
    }

    [Fact]
    public void BuscarFechaServidorReturnsTheServersTime()
    {
        using var server = Connect();
        Assert.InRange(server.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public void EjecutarSQLRunsAsTheUserInTheCompany()
    {
        using var server = Connect();
        server.AsignaEmpresa(new object[] { "EMP01" });
        Assert.Equal(0, server.EjecutarSQL(new object[] { "SELECT 1" }, out object dataOut, out _));
        // The result echoes the statement, the logged-in user and the company from AsignaEmpresa,
        // so the session keeps both between calls.
        Assert.Equal(new object[] { "SELECT 1", "ana", "EMP01" }, dataOut);
        Assert.Equal(1, server.EjecutarSQL(new object[] { "" }, out _, out string error));
        Assert.NotEmpty(error);
    }

    [Fact]
    public void GenericSendsItsItemsAndDBNullAsOneEmptyString()
    {
        using var server = Connect();
        Assert.Equal(2, server.Generic(new object[] { "a", 2 }, out object dataOut));
        Assert.Equal(new object[] { "a", 2 }, dataOut);
        // DBNull.Value is expected to travel as one empty string, so the count is 1.
        Assert.Equal(1, server.Generic(DBNull.Value, out dataOut));
        Assert.Equal(new object[] { "" }, dataOut);
    }

    [Fact]
    public void ActualizarSalidasReachesTheServer()
    {
        using var server = Connect("luis");
        server.ActualizarSalidas("PRG07");
        // ActualizarSalidas returns nothing, so the test polls the captured server output for up
        // to 5 seconds for the line naming the program and the user "luis".
        Assert.True(SpinWait.SpinUntil(() => { lock (gateway.Output) return gateway.Output.Contains("ActualizarSalidas PRG07 luis"); }, 5000));
    }

    [Fact]
    public void BuscarPathProgramaArregloReturnsOnePathEachProgram()
    {
        using var server = Connect();
        server.BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "x", "ADM", "ana", out object paths);
        Assert.Equal(new object[] { "ADM/ana/P1?x", "ADM/ana/P2?x" }, paths);
    }

    [Fact]
    public void GenerarRMTReturnsTheCount()
    {
        using var server = Connect();
        Assert.Equal(3, server.GenerarRMT(new object[] { "a", "b", "c" }));
    }

    [Fact]
    public void AppliedRowsComeBackFromGetRecords()
    {
        using var server = Connect();
        object owner = "", parameters = DBNull.Value;
        // The server returns null here and the client is expected to give DBNull.Value; parameters
        // goes in as DBNull.Value and is expected back as "".
        Assert.Equal(DBNull.Value, server.AS_ApplyUpdates("EMP", new object[] { "ana", "luis" }, 0, out int errors, ref owner));
        Assert.Equal(new object[] { "ana", "luis" }, server.AS_GetRecords("EMP", -1, out int recsOut, 0, null, ref parameters, ref owner));
        Assert.Equal(2, recsOut);
        Assert.Equal("", parameters);
    }

    [Fact]
    public void ProviderNamesAndParamsComeFromTheProviders()
    {
        using var server = Connect();
        object owner = "";
        server.AS_ApplyUpdates("EMP", new object[] { "ana" }, 0, out _, ref owner);
        Assert.Equal("EMP", server.AS_GetProviderNames());
        Assert.Equal(new object[] { "EMP", 1 }, server.AS_GetParams("EMP", ref owner));
    }

    [Fact]
    public void DataRequestAndRowRequestReachTheProvider()
    {
        using var server = Connect();
        object owner = "";
        server.AS_ApplyUpdates("EMP", new object[] { "ana", "luis" }, 0, out _, ref owner);
        // DBNull.Value again arrives as one empty string, placed before the two applied rows;
        // "luis" is the second row, so its index is 1.
        Assert.Equal(new object[] { "", "ana", "luis" }, server.AS_DataRequest("EMP", DBNull.Value));
        Assert.Equal(1, server.AS_RowRequest("EMP", "luis", 0, ref owner));
    }

    [Fact]
    public void ExecuteReturnsParamsFromTheServer()
    {
        object owner = "", parameters = "";
        using var server = Connect();
        server.AS_Execute("EMP", "DELETE FROM EMP", ref parameters, ref owner);
        Assert.Equal("DELETE FROM EMP", parameters);
    }

    [Fact]
    public void LostConnectionReconnectsWithoutResendingEjecutarSQLOrApplyUpdates()
    {
        using var sql = Connect("luis");
        using var apply = Connect();
        var generic = Connect();
        gateway.Stop();
        gateway.Start();
        // The first call after the restart throws with a message asking to log in again. The retry
        // succeeds with "luis" as user, and the server sets the user only at login, so the client
        // logged in again before the retry.
        var ex = Assert.Throws<COMException>(() => sql.EjecutarSQL(new object[] { "SELECT 1" }, out _, out _));
        Assert.EndsWith("por favor ingrese nuevamente", ex.Message);
        Assert.Equal(0, sql.EjecutarSQL(new object[] { "SELECT 1" }, out object dataOut, out _));
        Assert.Equal("luis", ((object[])dataOut)[1]);
        object owner = "", parameters = "";
        // AS_ApplyUpdates also throws and is not sent again, since GetRecords for "EMP" in the new
        // session comes back empty.
        Assert.Throws<COMException>(() => apply.AS_ApplyUpdates("EMP", new object[] { "ana" }, 0, out _, ref owner));
        Assert.Empty((object[])apply.AS_GetRecords("EMP", -1, out _, 0, null, ref parameters, ref owner));
        ex = Assert.Throws<COMException>(() => generic.Generic(new object[] { "a" }, out _));
        Assert.EndsWith("por favor ingrese nuevamente", ex.Message);
    }

    [Fact]
    public void CallsBeforeSetAppserverAndAfterDisposeFail()
    {
        // Before Set_Appserver, the expected COMException carries a NullReferenceException's text;
        // after Dispose, an ObjectDisposedException's.
        var ex = Assert.Throws<COMException>(() => new KNmRdega().GenerarRMT(new object[] { "a" }));
        Assert.StartsWith("System.NullReferenceException", ex.Message);
        using var server = Connect();
        server.Dispose();
        ex = Assert.Throws<COMException>(() => server.BuscarFechaServidor());
        Assert.StartsWith("System.ObjectDisposedException", ex.Message);
    }
}
