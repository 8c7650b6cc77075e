using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

// FENVODORNetworkSDK and the console are shared by the whole process, so tests run one after another
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Support
{
    public static int FreePort()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public static bool PortIsFree(int port)
    {
        try
        {
            TcpListener listener = new TcpListener(IPAddress.Any, port);
            listener.Start();
            listener.Stop();
            return true;
        }
        catch (SocketException) { return false; }
    }

    // Runs the frame's work until done, for ten seconds at most
    public static bool Until(Func<bool> done, Action frame)
    {
        DateTime end = DateTime.Now.AddSeconds(10);
        while (!done() && DateTime.Now < end)
        {
            frame();
            Thread.Sleep(10);
        }
        return done();
    }
}

// What Debug writes to the console while it is open
sealed class Log : IDisposable
{
    readonly StringWriter m_writer = new StringWriter();
    readonly TextWriter m_console = Console.Out;

    public Log() { Console.SetOut(m_writer); }

    // Console.Out's writes lock the writer that it returns
    public string Text { get { lock (Console.Out) { return m_writer.ToString(); } } }

    public void Dispose() { Console.SetOut(m_console); }
}
