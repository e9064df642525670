// Stand-in for claude.ai: serves the two requests the widget makes, for the account described in a
// JSON file (its session key, its organisations and each one's usage). Not the real service.
// Start: dotnet run --project stubs/ClaudeAi -- <port> <account.json>
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

namespace ClaudeWidget.Stubs;

public static class ClaudeAiStub
{
    public static void Main(string[] args)
    {
        if (args.Length != 2 || !int.TryParse(args[0], out int port))
        {
            Console.Error.WriteLine("usage: ClaudeAi <port> <account.json>");
            Environment.Exit(2);
            return;
        }
        Start(port, args[1]);
        Console.WriteLine($"claude.ai stand-in on http://127.0.0.1:{port}/ for {args[1]}");
        Thread.Sleep(Timeout.Infinite);
    }

    /// <summary>Listens on 127.0.0.1:port until the listener is stopped.</summary>
    public static HttpListener Start(int port, string accountFile)
    {
        var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        _ = Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch { break; }
                Answer(context, accountFile);
            }
        });
        return listener;
    }

    private static void Answer(HttpListenerContext context, string accountFile)
    {
        int status;
        string body;
        // A file caught half-written answers 500 instead of ending the listener.
        try { (status, body) = Route(context.Request, accountFile); }
        catch (Exception e) { (status, body) = (500, new JsonObject { ["error"] = e.Message }.ToJsonString()); }
        var bytes = Encoding.UTF8.GetBytes(body);
        context.Response.StatusCode = status;
        context.Response.ContentType = "application/json";
        context.Response.ContentLength64 = bytes.Length;
        context.Response.OutputStream.Write(bytes);
        context.Response.Close();
    }

    private static (int Status, string Body) Route(HttpListenerRequest request, string accountFile)
    {
        // Read on every request, so the figures can be changed while it runs.
        var account = JsonNode.Parse(File.ReadAllText(accountFile))!;
        if (request.Cookies["sessionKey"]?.Value != (string?)account["sessionKey"])
            return (401, """{"error":"unauthorized"}""");

        var organizations = account["organizations"]!.AsArray();
        var path = request.Url!.AbsolutePath.TrimEnd('/').Split('/');
        // /api/organizations
        if (path is ["", "api", "organizations"])
        {
            var list = new JsonArray();
            foreach (var org in organizations)
                list.Add(new JsonObject { ["uuid"] = (string?)org!["uuid"], ["name"] = (string?)org["name"] });
            return (200, list.ToJsonString());
        }
        // /api/organizations/{uuid}/usage
        if (path is ["", "api", "organizations", var uuid, "usage"]
            && organizations.FirstOrDefault(o => (string?)o!["uuid"] == uuid) is { } found)
            return (200, found["usage"]!.ToJsonString());
        return (404, """{"error":"not found"}""");
    }
}
