// Stand-in for the resource CDN (download.game.example) and the user center (usercenter.game.example:18080):
// a small HTTP/1.1 server on 127.0.0.1 that takes direct requests and proxy-form ones (absolute URI, as sent through http_proxy).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Servers
{
    public class StandInHttpServer
    {
        readonly TcpListener listener;
        readonly string cdnRoot, usersFile;
        readonly Dictionary<string, string> ids = new Dictionary<string, string>();
        int nextId = 100001;
        public readonly int Port;

        /// <summary>
        /// The user center's ids live in usercenter.txt beside the cdn folder, one "adid:X id" or
        /// "pid:Y id" a line, so the same device keeps its id across runs.
        /// </summary>
        public StandInHttpServer(int port, string cdnRoot)
        {
            this.cdnRoot = Path.GetFullPath(cdnRoot).TrimEnd('/') + "/";
            usersFile = Path.Combine(Path.GetDirectoryName(this.cdnRoot.TrimEnd('/')), "usercenter.txt");
            if (File.Exists(usersFile))
                foreach (string[] kv in File.ReadAllLines(usersFile).Select(l => l.Split(' ')).Where(kv => kv.Length == 2))
                {
                    ids[kv[0]] = kv[1];
                    if (int.TryParse(kv[1], out int n) && n >= nextId) nextId = n + 1;
                }
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Task.Run(Accept);
        }

        public void Stop() { listener.Stop(); }

        async Task Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient c = await listener.AcceptTcpClientAsync();
                    _ = Task.Run(() => Serve(c));
                }
            }
            catch (Exception) { } // listener stopped
        }

        void Serve(TcpClient c)
        {
            using (c)
            using (NetworkStream s = c.GetStream())
            {
                try
                {
                    StreamReader r = new StreamReader(s, Encoding.Latin1);
                    string[] line = (r.ReadLine() ?? "").Split(' ');
                    string host = "127.0.0.1", h;
                    while (!string.IsNullOrEmpty(h = r.ReadLine()))
                        if (h.StartsWith("Host:", StringComparison.OrdinalIgnoreCase)) host = h.Substring(5).Trim();
                    if (line.Length < 3) return;
                    Uri uri = line[1].StartsWith("http://") ? new Uri(line[1]) : new Uri("http://" + host + line[1]);
                    int code = 200;
                    byte[] body = Answer(uri, ref code);
                    Console.WriteLine("HTTP {0} {1} -> {2} ({3} bytes)", line[0], uri, code, body.Length);
                    byte[] head = Encoding.ASCII.GetBytes(string.Format("HTTP/1.1 {0} {1}\r\nContent-Type: {2}\r\nContent-Length: {3}\r\nConnection: close\r\n\r\n",
                        code, code == 200 ? "OK" : "Not Found", uri.AbsolutePath.EndsWith(".php") ? "text/plain; charset=utf-8" : "application/octet-stream", body.Length));
                    s.Write(head, 0, head.Length);
                    if (line[0] != "HEAD") s.Write(body, 0, body.Length);
                }
                catch (Exception e) { Console.WriteLine("HTTP error: " + e.Message); }
            }
        }

        /// <summary>
        /// The two user-center pages answer by name on any host; every other path is a CDN file
        /// (/android/ver.txt -> cdn/android/ver.txt). A folder is served as a zip of its contents.
        /// </summary>
        byte[] Answer(Uri uri, ref int code)
        {
            string path = Uri.UnescapeDataString(uri.AbsolutePath);
            string page = path.Substring(path.LastIndexOf('/') + 1);
            if (page == "GetGarbedorUserID_DW.php" || page == "BindGarbedorUserID_DW.php")
                return Encoding.UTF8.GetBytes(UserCenter(page, Query(uri.Query)));
            string full = Path.GetFullPath(Path.Combine(cdnRoot, path.TrimStart('/')));
            if (full.StartsWith(cdnRoot) && File.Exists(full)) return File.ReadAllBytes(full);
            if (full.StartsWith(cdnRoot) && Directory.Exists(full))
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    ZipFile.CreateFromDirectory(full, ms);
                    return ms.ToArray();
                }
            }
            code = 404;
            return Encoding.ASCII.GetBytes("Not Found");
        }

        static Dictionary<string, string> Query(string q)
        {
            Dictionary<string, string> d = new Dictionary<string, string>();
            foreach (string p in q.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int i = p.IndexOf('=');
                d[Uri.UnescapeDataString(i < 0 ? p : p.Substring(0, i))] = i < 0 ? "" : Uri.UnescapeDataString(p.Substring(i + 1).Replace('+', ' '));
            }
            return d;
        }

        /// <summary>
        /// Get: a platform id already bound gives its user id, else the device (adid) gets its own
        /// id, made on first sight. Bind: ties the platform id to the given user id unless it is
        /// bound already, and answers the id it is bound to.
        /// </summary>
        string UserCenter(string page, Dictionary<string, string> q)
        {
            string pid = q.GetValueOrDefault("platformid", ""), id;
            lock (ids)
            {
                if (page.StartsWith("Get"))
                    return pid != "" && ids.TryGetValue("pid:" + pid, out id) ? id : Lookup("adid:" + q.GetValueOrDefault("adid", ""), null);
                string lead = q.GetValueOrDefault("ileadid", "");
                return pid == "" ? lead : Lookup("pid:" + pid, lead);
            }
        }

        string Lookup(string key, string bindTo)
        {
            if (!ids.TryGetValue(key, out string id))
            {
                id = string.IsNullOrEmpty(bindTo) ? (nextId++).ToString() : bindTo;
                ids[key] = id;
                File.AppendAllText(usersFile, key + " " + id + "\n");
            }
            return id;
        }
    }
}
