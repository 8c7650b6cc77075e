/*
 * Runs real hosts and clients of SceneExplorerNetworkManager on free local ports. The Manager
 * helper builds them directly, so the window's evaluation check is skipped. Each test drives the
 * network by calling UpdateNetwork in a loop through Support.Until, and ends with Disconnect and a
 * check that the port is free again. The tests cover the host's HTTP replies, two hosts on one
 * port, a taken port, and commands passed both ways between a host and a client.
 */
using System;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using SceneExplorer;
using UnityEngine;
using Xunit;

public class NetworkTests
{
    static readonly HttpClient s_http = new HttpClient();

    // The part of the window behind its evaluation check: a manager for the window, on the window's end point
    static SceneExplorerNetworkManager Manager(SceneExplorerWindow window, int port)
    {
        // A fresh GUID gives each window its own request path "/GUID_". A client must copy the
        // host's GUID to reach it.
        window.m_connectionGUID = Guid.NewGuid().ToString("N");
        window.m_endPoint.Port = port;
        return new SceneExplorerNetworkManager(window);
    }

    static string Get(int port, string path)
    {
        // Result blocks until the host answers, so each Get is one finished request.
        return s_http.GetStringAsync(string.Format("http://localhost:{0}{1}", port, path)).Result;
    }

    [Fact]
    public void TheHostAnswersOverHttpAndFreesItsPort()
    {
        int port = Support.FreePort();
        SceneExplorerWindow window = new SceneExplorerWindow();
        SceneExplorerNetworkManager host = Manager(window, port);
        // Log stays open until the listen workers have exited, so their exit messages are captured
        // too.
        Log log = new Log();
        host.CreateHost(window.m_endPoint);
        Assert.Equal(FENVODORNetworkConnectionState.Connected, FENVODORNetworkSDK.GetConnectionState(host));
        Assert.Equal(FENVODORNetworkConnectModes.Master, FENVODORNetworkSDK.GetConnectionMode(host));
        int received = 0;
        ((SceneExplorerCommandHandlerHost)host.GetBehavior()).OnCommandSendComponents = c => received++;

        Assert.Contains("<allow-access-from domain=\"localhost\"/>", Get(port, "/crossdomain.xml"));
        // Clients ask "/GUID_?j=" followed by the escaped JSON of a Command. "[OK]" is the reply
        // when nothing is queued for that uid.
        string path = string.Format("/{0}_?j=", window.m_connectionGUID);
        string json = new Command { uid = "client1", command = "CommandSendComponents", innerJSON = "{}" }.ConvertToJSON();
        Assert.Equal("[OK]", Get(port, path + WWW.EscapeURL(json)));
        // This command is queued for client2, so client1's next poll still gets "[OK]". Only the
        // poll carrying uid client2 takes it, since GetCommandToSend matches by uid.
        host.GetBehavior().SendCommand(host, new Command { uid = "client2", command = "ForClient2" });
        Assert.Equal("[OK]", Get(port, path + WWW.EscapeURL(json)));
        Assert.Contains("\"command\":\"ForClient2\"", Get(port, path + WWW.EscapeURL(json.Replace("client1", "client2"))));
        // The right path without j gives "Invalid request". A path that is not the GUID's gets the
        // custom welcome page.
        Assert.Equal("Invalid request", Get(port, path));
        Assert.Contains("Welcome : This Is A Custom Response", Get(port, "/elsewhere"));
        // The three polls each carried a CommandSendComponents. The callbacks run only when
        // UpdateNetwork processes the main-thread queue, so the count is awaited through frames.
        Assert.True(Support.Until(() => received == 3, () => host.UpdateNetwork(window.m_endPoint)));

        host.Disconnect(window.m_endPoint);
        // Disconnect returns before the listener threads end. The test waits for five exit
        // messages before reading the log and checking the port.
        Assert.True(Support.Until(() => Regex.Matches(log.Text, "Listen worker exited").Count == 5, () => { }));
        log.Dispose();
        Assert.Equal(FENVODORNetworkConnectionState.Disconnected, FENVODORNetworkSDK.GetConnectionState(host));
        Assert.True(Support.PortIsFree(port));
        // After Disconnect, a command passed in, followed by a main-thread pass, no longer reaches
        // the callback, so the count stays 3.
        host.GetBehavior().ReceiveCommand(host, new Command { command = "CommandSendComponents" });
        host.UpdateMainThread();
        Assert.Equal(3, received);
    }

    [Fact]
    public void TwoHostsShareAPortUntilBothDisconnect()
    {
        int port = Support.FreePort();
        SceneExplorerWindow first = new SceneExplorerWindow();
        SceneExplorerNetworkManager firstHost = Manager(first, port);
        SceneExplorerWindow second = new SceneExplorerWindow();
        SceneExplorerNetworkManager secondHost = Manager(second, port);
        firstHost.CreateHost(first.m_endPoint);
        secondHost.CreateHost(second.m_endPoint);
        // With the first host gone, the second still answers on the shared port. The port frees
        // only once both have disconnected.
        firstHost.Disconnect(first.m_endPoint);
        Assert.Equal("Invalid request", Get(port, string.Format("/{0}_", second.m_connectionGUID)));
        secondHost.Disconnect(second.m_endPoint);
        Assert.True(Support.PortIsFree(port));
    }

    [Fact]
    public void AHostCannotListenOnATakenPort()
    {
        int port = Support.FreePort();
        System.Net.Sockets.TcpListener taken = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Any, port);
        taken.Start();
        SceneExplorerWindow window = new SceneExplorerWindow();
        SceneExplorerNetworkManager host = Manager(window, port);
        host.CreateHost(window.m_endPoint);
        // Releasing the port afterwards does not help: the host stays ConnectFailed. After its
        // Disconnect, a new manager can be created and disconnected on the same port, leaving it
        // free.
        taken.Stop();
        Assert.Equal(FENVODORNetworkConnectionState.ConnectFailed, host.GetState());
        host.Disconnect(window.m_endPoint);
        SceneExplorerNetworkManager retry = Manager(window, port);
        retry.CreateHost(window.m_endPoint);
        retry.Disconnect(window.m_endPoint);
        Assert.True(Support.PortIsFree(port));
    }

    [Fact]
    public void HostAndClientExchangeCommands()
    {
        int port = Support.FreePort();
        SceneExplorerWindow hostWindow = new SceneExplorerWindow();
        SceneExplorerNetworkManager host = Manager(hostWindow, port);
        SceneExplorerWindow clientWindow = new SceneExplorerWindow();
        SceneExplorerNetworkManager client = Manager(clientWindow, port);
        // The client must ask the host's path, so it takes the host's GUID.
        clientWindow.m_connectionGUID = hostWindow.m_connectionGUID;
        host.CreateHost(hostWindow.m_endPoint);
        client.ConnectToHost(clientWindow.m_endPoint);
        // ConnectToHost returns while still connecting; the connection completes over later
        // frames.
        Assert.True(client.IsConnecting());
        Assert.Equal(FENVODORNetworkConnectModes.Client, FENVODORNetworkSDK.GetConnectionMode(client));
        // Each frame updates both sides in one pass, as two open windows would.
        Action frame = () => { host.UpdateNetwork(hostWindow.m_endPoint); client.UpdateNetwork(clientWindow.m_endPoint); };

        Assert.True(Support.Until(() => client.IsConnected() && host.GetBehavior().GetClients().Count == 1, frame));
        DateTime firstSeen = host.GetBehavior().GetClients()[0].m_lastSeen;
        // Each client poll refreshes m_lastSeen. The list keeps a single entry because
        // ClientDetails compares by uid only.
        Assert.True(Support.Until(() => host.GetBehavior().GetClients()[0].m_lastSeen > firstSeen, frame));
        Assert.Single(host.GetBehavior().GetClients());
        Assert.Equal(SceneExplorerCommon.GetUID(), host.GetBehavior().GetClients()[0].m_uid);

        int hierarchyThread = 0;
        Command hierarchy = null;
        ((SceneExplorerCommandHandlerHost)host.GetBehavior()).OnCommandSendSceneHierarchy = c => { hierarchy = c; hierarchyThread = Thread.CurrentThread.ManagedThreadId; };
        // The command is queued on the client and sent during a frame. The host's callback then
        // runs on the thread that called UpdateNetwork, which is this test's thread.
        client.GetBehavior().SendCommand(client, new Command { uid = SceneExplorerCommon.GetUID(), command = "CommandSendSceneHierarchy", innerJSON = "[\"Main Camera\"]" });
        Assert.True(Support.Until(() => hierarchy != null, frame));
        Assert.Equal("[\"Main Camera\"]", hierarchy.innerJSON);
        Assert.Equal(Thread.CurrentThread.ManagedThreadId, hierarchyThread);

        Command fromHost = null;
        ((ExampleCommandHandlerCommon)client.GetBehavior()).RegisterCommand(client, "HostSays", c => fromHost = c);
        host.GetBehavior().SendCommand(host, new Command { uid = SceneExplorerCommon.GetUID(), command = "HostSays", innerJSON = "hello" });
        Assert.True(Support.Until(() => fromHost != null, frame));
        Assert.Equal("hello", fromHost.innerJSON);

        client.Disconnect(clientWindow.m_endPoint);
        FENVODORNetworkSDK.ConfigureHost();
        host.Disconnect(hostWindow.m_endPoint);
        Assert.Equal(FENVODORNetworkConnectionState.Disconnected, client.GetState());
        Assert.Equal(FENVODORNetworkConnectionState.Disconnected, host.GetState());
        Assert.True(Support.PortIsFree(port));
    }
}
