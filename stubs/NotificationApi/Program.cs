// Stand-in for the notification REST service that TrayIcon calls, which can't be reached from here.
// Usage: NotificationApi <data.json> [prefix]   (prefix defaults to http://127.0.0.1:5080/)
// It answers POST .../Notification/List with the body {"Email": ...} by the ResponseAPI envelope,
// whose Result lists the notifications the data file holds for that address. The data file maps
// each e-mail address to its list of notifications. A request without an Authorization header
// gets 401.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

var dataFile = args.Length > 0 ? args[0] : throw new ArgumentException("usage: NotificationApi <data.json> [prefix]");
var prefix = args.Length > 1 ? args[1] : "http://127.0.0.1:5080/";

var listener = new HttpListener();
listener.Prefixes.Add(prefix);
listener.Start();
Console.WriteLine($"NotificationApi listening on {prefix}, data from {dataFile}");

while (true)
{
    var context = listener.GetContext();
    var request = context.Request;
    var response = context.Response;
    string reply;

    if (request.HttpMethod != "POST" || !request.Url!.AbsolutePath.EndsWith("/Notification/List", StringComparison.OrdinalIgnoreCase))
    {
        response.StatusCode = 404;
        reply = "";
    }
    else if (string.IsNullOrEmpty(request.Headers["Authorization"]))
    {
        response.StatusCode = 401;
        reply = Envelope("ERROR", "Authorization header missing", new JsonArray());
    }
    else
    {
        using var reader = new StreamReader(request.InputStream, Encoding.UTF8);
        var email = JsonNode.Parse(reader.ReadToEnd())?["Email"]?.GetValue<string>() ?? "";
        var data = JsonNode.Parse(File.ReadAllText(dataFile))!.AsObject();
        var items = data[email]?.DeepClone() as JsonArray ?? new JsonArray();
        reply = Envelope("OK", "", items);
    }

    Console.WriteLine($"{request.HttpMethod} {request.Url!.AbsolutePath} Authorization={(request.Headers["Authorization"] != null ? "set" : "missing")} -> {response.StatusCode}");
    var bytes = Encoding.UTF8.GetBytes(reply);
    response.ContentType = "application/json";
    response.ContentLength64 = bytes.Length;
    response.OutputStream.Write(bytes);
    response.Close();
}

static string Envelope(string status, string message, JsonArray result) => new JsonObject
{
    ["DateTime"] = DateTime.Now.ToString("yyyyMMddHHmmss"),
    ["Status"] = status,
    ["Msg"] = message,
    ["MsgKey"] = "",
    ["Result"] = result
}.ToJsonString();
