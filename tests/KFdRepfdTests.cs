/*
 * Runs KFdRepfd end to end against AppServerStandIn, hosted in the test process over net.tcp on a
 * fixed port. Each test gets a fresh class instance, whose field initializer opens the host and
 * whose Dispose closes it; clients come from Connect, which points them at localhost and logs in.
 * The host keeps state per session, so values set by one call (user, company, stored packets) are
 * seen by later calls on the same client. RestartHost drops every session so tests can check the
 * client once its connection is gone, and Channel reads the client's private channel to watch its
 * state.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Proxies;
using System.ServiceModel;
using AppServer;
using KFdRepfdBD;
using Xunit;

// Each test joins KFdRepfd as a COM caller does, against the stand-in app server hosted in process.
public class KFdRepfdTests : IDisposable
{
    /// <summary>
    /// Text the tests expect inside the message of calls that do not recover after the connection
    /// is dropped.
    /// </summary>
    const string Inactivity = "El tiempo de inactividad ha sido superado";
    /// <summary>
    /// Every test opens its host on this same port; xUnit runs the tests of one class one after
    /// another, so each host is closed in Dispose before the next test opens it.
    /// </summary>
    const int Port = 18790;
    ServiceHost host = AppServerStandIn.Open(Port);

    public void Dispose()
    {
        host.Close();
    }

    /// <summary>
    /// Closing the host ends every session, so the reopened host starts with no user, company or
    /// stored packets, and the clients' existing channels lose their connection.
    /// </summary>
    void RestartHost()
    {
        host.Close();
        host = AppServerStandIn.Open(Port);
    }

    /// <summary>
    /// Returns the client even when the login is refused, with the server's code, output and error
    /// handed back for the caller to check.
    /// </summary>
    static KFdRepfd Connect(string user, out int result, out object dataOut, out string error)
    {
        KFdRepfd client = new KFdRepfd();
        client.Set_Appserver("localhost", Port.ToString());
        result = client.ProgramLogin(new object[] { user, "clave" }, out dataOut, out error);
        return client;
    }

    static KFdRepfd LoggedIn()
    {
        int result; object dataOut; string error;
        return Connect("ana", out result, out dataOut, out error);
    }

    /// <summary>
    /// Reads KFdRepfd's private field com by reflection, so it breaks if that field is renamed;
    /// tests use it to watch the channel's state.
    /// </summary>
    static ICommunicationObject Channel(KFdRepfd client)
    {
        return (ICommunicationObject)typeof(KFdRepfd).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(client);
    }

    [Fact]
    public void ProgramLogin_returns_the_user_or_the_servers_refusal()
    {
        int result; object dataOut; string error;
        Connect("ana", out result, out dataOut, out error);
        Assert.Equal(0, result);
        Assert.Equal(new object[] { "ana" }, (object[])dataOut);

        // An empty user makes the server answer 1 with its refusal text, and the test expects both
        // to come through unchanged.
        Connect("", out result, out dataOut, out error);
        Assert.Equal(1, result);
        Assert.Equal("Login refused: no user given", error);
    }

    [Fact]
    public void AS_GetRecords_sends_null_text_as_empty_wraps_params_and_resets_them()
    {
        KFdRepfd client = LoggedIn();
        int recsOut;
        object parameters = DBNull.Value, owner = null;
        // AppServerStandIn throws on a null CommandText, so this call passing shows null going out
        // as empty text; DBNull parameters arrive as one empty item, giving RecsOut 1 and
        // OwnerData "" + "|" + "" = "|", and the empty byte array comes back because no packet was
        // stored in this session.
        Assert.Equal(new byte[0], client.AS_GetRecords("clientes", -1, out recsOut, 0, null, ref parameters, ref owner));
        Assert.Equal(1, recsOut);
        Assert.Equal("|", owner);
        // After the call the client hands Params back as an empty string rather than what it sent.
        Assert.Equal("", parameters);

        parameters = 7;
        // A single value 7 is wrapped as a one-item array: RecsOut is 1 and OwnerData joins the
        // command and the item as select|7.
        client.AS_GetRecords("clientes", -1, out recsOut, 0, "select", ref parameters, ref owner);
        Assert.Equal(1, recsOut);
        Assert.Equal("select|7", owner);
        Assert.Equal("", parameters);
    }

    [Fact]
    public void AS_ApplyUpdates_keeps_the_packet_for_the_provider_calls()
    {
        KFdRepfd client = LoggedIn();
        int count;
        object owner = "dueño", parameters = DBNull.Value;
        // The server returns null here and the test expects DBNull.Value from the client, while
        // the bytes are stored under clientes for this session.
        Assert.Equal(DBNull.Value, client.AS_ApplyUpdates("clientes", new byte[] { 1, 2, 3 }, 0, out count, ref owner));
        Assert.Equal(0, count);
        // The packet stored by AS_ApplyUpdates comes back for the same provider name on the same
        // session.
        Assert.Equal(new byte[] { 1, 2, 3 }, client.AS_GetRecords("clientes", -1, out count, 0, "", ref parameters, ref owner));

        Assert.Equal("clientes", client.AS_GetProviderNames());
        // Reset because the AS_GetRecords call above replaced owner with the joined command and
        // params.
        owner = "dueño";
        Assert.Equal("clientes|dueño", client.AS_GetParams("clientes", ref owner));
        Assert.Equal("", client.AS_DataRequest("clientes", DBNull.Value));
        // The server joins the data items with |, so two items give d1|d2.
        Assert.Equal("d1|d2", client.AS_DataRequest("clientes", new object[] { "d1", "d2" }));
        // The row comes back as given, and the server sets OwnerData to the request type, 3.
        Assert.Equal("fila", client.AS_RowRequest("clientes", "fila", 3, ref owner));
        Assert.Equal(3, owner);
    }

    [Fact]
    public void AS_Execute_sets_owner_data_and_turns_a_server_fault_into_a_COMException()
    {
        KFdRepfd client = LoggedIn();
        object parameters = "", owner = null;
        client.AS_Execute("clientes", "update clientes", ref parameters, ref owner);
        Assert.Equal("update clientes", owner);

        // The server's InvalidOperationException travels as a fault because the host includes
        // exception details, and the client is expected to raise it as a COMException with the
        // same message.
        COMException ex = Assert.Throws<COMException>(() => client.AS_Execute("clientes", "", ref parameters, ref owner));
        Assert.Equal("AS_Execute: no command text for provider clientes", ex.Message);
    }

    [Fact]
    public void Generic_sends_DBNull_as_one_empty_item()
    {
        object dataOut;
        // DBNull goes out as one empty item, so the server echoes it and returns the item count,
        // 1.
        Assert.Equal(1, LoggedIn().Generic(DBNull.Value, out dataOut));
        Assert.Equal(new object[] { "" }, (object[])dataOut);
    }

    [Fact]
    public void BuscarFechaServidor_returns_the_servers_date()
    {
        // The server runs on this machine and returns DateTime.Now, so a difference under a minute
        // either way passes; Duration drops the sign.
        Assert.True((DateTime.Now - LoggedIn().BuscarFechaServidor()).Duration() < TimeSpan.FromMinutes(1));
    }

    [Fact]
    public void Program_calls_reach_the_server()
    {
        KFdRepfd client = LoggedIn();
        TextWriter console = Console.Out;
        StringWriter written = new StringWriter();
        // The server is hosted in this process, so what ActualizarSalidas writes to the console is
        // captured here; the finally block restores the console even if the call throws.
        Console.SetOut(written);
        try
        {
            client.ActualizarSalidas("PRG01");
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.Contains("PRG01", written.ToString());

        Assert.Equal(2, client.GenerarRMT(new object[] { "r1", "r2" }));
        object paths;
        client.BuscarPathProgramaArreglo(new object[] { "PRG01", "PRG02" }, "-x", "U", "ana", out paths);
        // The server builds each path as /programas/, the code, a space and the params.
        Assert.Equal(new object[] { "/programas/PRG01 -x", "/programas/PRG02 -x" }, (object[])paths);
    }

    [Fact]
    public void EjecutarSQL_runs_in_the_company_assigned()
    {
        KFdRepfd client = LoggedIn();
        client.AsignaEmpresa(new object[] { "EMP01" });
        object dataOut; string error;
        Assert.Equal(0, client.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
        // The company set by AsignaEmpresa stays on the server session and is returned ahead of
        // the statement.
        Assert.Equal(new object[] { "EMP01", "select 1" }, (object[])dataOut);
    }

    [Fact]
    public void After_a_dropped_connection_some_calls_reconnect_and_the_others_report_it()
    {
        // Five separate logins give five sessions, so each client meets the restarted host on its
        // own first call.
        KFdRepfd sql = LoggedIn(), records = LoggedIn(), execute = LoggedIn(), generic = LoggedIn(), date = LoggedIn();
        sql.AsignaEmpresa(new object[] { "EMP01" });
        ICommunicationObject dropped = Channel(sql);
        RestartHost();

        object dataOut; string error;
        // A result of 0 with a null company shows the call ran on a new session where the company
        // assigned before is not set, and the old channel is left Closed.
        Assert.Equal(0, sql.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
        Assert.Equal(new object[] { null, "select 1" }, (object[])dataOut);
        Assert.Equal(CommunicationState.Closed, dropped.State);

        int recsOut;
        object parameters = "p", owner = null;
        // AS_GetRecords also goes through: the new session has no packet, so the empty array comes
        // back, and OwnerData holds select|p.
        Assert.Equal(new byte[0], records.AS_GetRecords("clientes", -1, out recsOut, 0, "select", ref parameters, ref owner));
        Assert.Equal("select|p", owner);

        // AS_Execute, Generic and BuscarFechaServidor are expected to fail instead; the last two
        // must name the inactivity in their messages.
        Assert.Throws<COMException>(() => execute.AS_Execute("clientes", "update", ref parameters, ref owner));
        Assert.Contains(Inactivity, Assert.Throws<COMException>(() => generic.Generic(new object[] { "a" }, out dataOut)).Message);
        Assert.Contains(Inactivity, Assert.Throws<COMException>(() => date.BuscarFechaServidor()).Message);
    }

    [Fact]
    public void A_refused_login_is_replayed_on_reconnect()
    {
        int result; object dataOut; string error;
        // The empty user makes this login refused, and the client is kept anyway.
        KFdRepfd client = Connect("", out result, out dataOut, out error);
        RestartHost();

        // The call reconnects and sends the same login again; the server refuses it once more and
        // the refusal text becomes the COMException message.
        COMException ex = Assert.Throws<COMException>(() => client.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
        Assert.Equal("Login refused: no user given", ex.Message);
    }

    [Fact]
    public void Dispose_closes_the_channel_and_aborts_a_faulted_one()
    {
        KFdRepfd client = LoggedIn();
        client.Dispose();
        // After Dispose a call is expected to fail with a COMException whose message names
        // ObjectDisposedException.
        Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => client.BuscarFechaServidor()).Message);

        KFdRepfd faulted = LoggedIn();
        ICommunicationObject channel = Channel(faulted);
        // Mono's channel never faults on its own: fault the channel behind the proxy as WCF does.
        RealProxy proxy = RemotingServices.GetRealProxy(channel);
        // The proxy keeps the real channel in its private field channel; CommunicationObject's
        // non-public Fault method then puts that channel in the Faulted state.
        object inner = proxy.GetType().GetField("channel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(proxy);
        typeof(System.ServiceModel.Channels.CommunicationObject).GetMethod("Fault", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(inner, null);
        Assert.Equal(CommunicationState.Faulted, channel.State);
        // A faulted channel cannot be closed normally, so Dispose is expected to abort it, which
        // in WCF also leaves the state Closed.
        faulted.Dispose();
        Assert.Equal(CommunicationState.Closed, channel.State);
    }
}
