// Stand-in for the more-games server that moreInfo calls at its fixed address (the list at
// MoreGame/test2.php, the pictures at MoreGame/MoreImage/logo_googleplay/<id>.png and
// .../bg_googleplay/<id>.png). It listens on 127.0.0.1 only and answers each GET, for any host name, with
// the file at the URL's path under its folder (the query is ignored), Content-Length set; a request line
// may carry an absolute URI, as a client asks an HTTP proxy, so the game reaches it through HTTP_PROXY.
//   dotnet run --project stubs/MoreServer -- PORT FOLDER
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

public sealed class MoreServer : IDisposable
{
    readonly TcpListener listener;
    readonly string root;
    /// <summary>The paths asked for, in the order they were answered.</summary>
    public readonly ConcurrentQueue<string> Requested = new ConcurrentQueue<string>();
    public Action<string> Log;
    public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

    /// <summary>Starts serving FOLDER on 127.0.0.1:PORT (0 picks a free port).</summary>
    public MoreServer(string folder, int port = 0)
    {
        root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        _ = Accept();
    }

    async Task Accept()
    {
        while (true)
        {
            TcpClient c;
            try { c = await listener.AcceptTcpClientAsync(); } catch (Exception) { return; }
            _ = Task.Run(() => { try { Serve(c); } catch (IOException) { } finally { c.Dispose(); } });
        }
    }

    void Serve(TcpClient c)
    {
        var stream = c.GetStream();
        var reader = new StreamReader(stream, Encoding.ASCII);
        var request = (reader.ReadLine() ?? "").Split(' ');
        while (!string.IsNullOrEmpty(reader.ReadLine())) { }
        string target = request.Length > 1 ? request[1] : "/";
        string path = Uri.TryCreate(target, UriKind.Absolute, out var uri) && uri.Scheme.StartsWith("http") ? uri.AbsolutePath : target.Split('?')[0];
        path = Uri.UnescapeDataString(path);
        var file = Path.GetFullPath(Path.Combine(root, path.TrimStart('/')));
        bool found = request[0] == "GET" && file.StartsWith(root, StringComparison.Ordinal) && File.Exists(file);
        var body = found ? File.ReadAllBytes(file) : Encoding.ASCII.GetBytes("not found\n");
        var status = found ? "200 OK" : "404 Not Found";
        var type = path.EndsWith(".png") ? "image/png" : "text/plain; charset=utf-8";
        var head = $"HTTP/1.1 {status}\r\nContent-Type: {type}\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n";
        Requested.Enqueue(path);
        stream.Write(Encoding.ASCII.GetBytes(head));
        stream.Write(body);
        Log?.Invoke($"{request[0]} {target} {status}");
    }

    public void Dispose() => listener.Stop();

    public static int Main(string[] args)
    {
        if (args.Length < 1 || !int.TryParse(args[0], out int port))
        {
            Console.Error.WriteLine("usage: MoreServer PORT [FOLDER]");
            return 2;
        }
        var folder = args.Length > 1 ? args[1] : ".";
        var server = new MoreServer(folder, port) { Log = Console.WriteLine };
        Console.WriteLine($"serving {Path.GetFullPath(folder)} on 127.0.0.1:{server.Port}; point the game at it with HTTP_PROXY=http://127.0.0.1:{server.Port}");
        Thread.Sleep(Timeout.Infinite);
        return 0;
    }
}
