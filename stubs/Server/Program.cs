// Stand-in for the game's server and resource host: serves the files of a folder (GET and HEAD,
// with Range) and answers every other request by echoing it back as JSON.
// Usage: dotnet run --project stubs/Server -- <folder> <port>
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;

class Program
{
    // Keeps "&", "+" and quotes readable in the echoed JSON.
    static readonly JsonSerializerOptions s_JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    static async Task Main(string[] args)
    {
        string root = Path.GetFullPath(args[0]);
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + args[1] + "/");
        listener.Start();
        Console.WriteLine("Serving {0} on http://127.0.0.1:{1}/", root, args[1]);
        while (true)
        {
            var context = await listener.GetContextAsync();
            _ = Task.Run(() => Handle(context, root));
        }
    }

    static void Handle(HttpListenerContext context, string root)
    {
        var request = context.Request;
        var response = context.Response;
        try
        {
            if (request.HttpMethod == "GET" || request.HttpMethod == "HEAD")
            {
                Serve(request, response, Path.Combine(root, Uri.UnescapeDataString(request.Url.AbsolutePath).TrimStart('/')));
            }
            else
            {
                Echo(request, response);
            }
        }
        catch (Exception ex)
        {
            response.StatusCode = 500;
            Console.WriteLine(ex.Message);
        }
        Console.WriteLine("{0} {1} -> {2}", request.HttpMethod, request.Url.PathAndQuery, response.StatusCode);
        response.Close();
    }

    static void Serve(HttpListenerRequest request, HttpListenerResponse response, string path)
    {
        if (!File.Exists(path))
        {
            response.StatusCode = 404;
            return;
        }
        byte[] data = File.ReadAllBytes(path);
        long start = 0;
        long end = data.Length - 1;
        string range = request.Headers["Range"];
        if (range != null && range.StartsWith("bytes="))
        {
            // "bytes=N-" or "bytes=N-M"; the end is clamped to the file.
            string[] parts = range.Substring(6).Split('-');
            // A suffix range such as bytes=-500, which HTTP defines as the last 500 bytes, leaves
            // the first part empty. A range list such as bytes=0-1,4-5 leaves text that long.Parse
            // rejects. Both throw here, and Handle answers 500.
            start = long.Parse(parts[0]);
            if (parts[1].Length > 0)
            {
                end = Math.Min(end, long.Parse(parts[1]));
            }
            if (start >= data.Length || start > end)
            {
                response.StatusCode = 416;
                response.Headers["Content-Range"] = "bytes */" + data.Length;
                return;
            }
            response.StatusCode = 206;
            response.Headers["Content-Range"] = string.Format("bytes {0}-{1}/{2}", start, end, data.Length);
        }
        response.ContentLength64 = end - start + 1;
        if (request.HttpMethod == "GET")
        {
            response.OutputStream.Write(data, (int)start, (int)(end - start + 1));
        }
    }

    static void Echo(HttpListenerRequest request, HttpListenerResponse response)
    {
        var query = new Dictionary<string, string>();
        foreach (string key in request.QueryString.AllKeys)
        {
            query[key ?? string.Empty] = request.QueryString[key];
        }
        var headers = new Dictionary<string, string>();
        foreach (string key in request.Headers.AllKeys)
        {
            headers[key] = request.Headers[key];
        }
        string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
        var echo = new
        {
            method = request.HttpMethod,
            path = request.Url.AbsolutePath,
            query,
            headers,
            body
        };
        byte[] data = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(echo, s_JsonOptions));
        response.ContentType = "application/json";
        response.ContentLength64 = data.Length;
        response.OutputStream.Write(data, 0, data.Length);
    }
}
