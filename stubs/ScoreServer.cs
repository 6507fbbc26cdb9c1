// Stands in for the game's leaderboard and promo-code web service on 127.0.0.1: an upload
// ("/add/...") is printed and answered OK, a promo code ("/redeem/...") is always refused,
// score lists ("/pipe...") are empty.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

public static class ScoreServer
{
    static TcpListener listener;

    // Starts on a free port (stopping an earlier start) and returns it.
    public static int Start()
    {
        Stop();
        listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        TcpListener l = listener;
        Task.Run(() => Serve(l));
        return ((IPEndPoint)l.LocalEndpoint).Port;
    }

    public static void Stop()
    {
        listener?.Stop();
        listener = null;
    }

    static void Serve(TcpListener l)
    {
        while (true)
        {
            TcpClient client;
            try { client = l.AcceptTcpClient(); }
            catch (Exception) { return; }
            Task.Run(() => Answer(client));
        }
    }

    static void Answer(TcpClient client)
    {
        using (client)
        using (NetworkStream stream = client.GetStream())
        {
            var reader = new StreamReader(stream, Encoding.ASCII);
            string[] request = (reader.ReadLine() ?? "").Split(' ');
            while (!string.IsNullOrEmpty(reader.ReadLine())) { }
            string path = request.Length > 1 ? request[1] : "/";
            string body = "";
            int add = path.IndexOf("/add/");
            if (add >= 0)
            {
                Console.WriteLine("Leaderboard upload: " + WebUtility.UrlDecode(path.Substring(add + 5)));
                body = "OK";
            }
            else if (path.Contains("/redeem/")) body = "ERROR|Invalid promo code";
            byte[] content = Encoding.UTF8.GetBytes(body);
            byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/plain\r\nContent-Length: " + content.Length + "\r\nConnection: close\r\n\r\n");
            stream.Write(head);
            stream.Write(content);
        }
    }
}
