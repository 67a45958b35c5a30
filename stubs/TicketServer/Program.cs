// STAND-IN for the licence ticket server that the licence task's TicketResolver posts online keys to
// (LicensingParameters.TicketUrl + ApiPath). It is not the real server and issues no ticket: it always
// refuses, answering every request with an XML reply whose root holds an ErrorMessage element.
// Start: dotnet run --project stubs/TicketServer -- http://127.0.0.1:5090/
using System.Net;
using System.Text;
using System.Web;
using System.Xml.Linq;

namespace TicketServer;

public static class RefusingTicketServer
{
    public const string Refusal = "This ticket server issues no tickets: the key is refused.";

    public static HttpListener Start(string prefix)
    {
        var listener = new HttpListener();
        listener.Prefixes.Add(prefix);
        listener.Start();
        _ = ServeAsync(listener);
        return listener;
    }

    private static async Task ServeAsync(HttpListener listener)
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await listener.GetContextAsync();
            }
            catch (Exception) when (!listener.IsListening)
            {
                return;
            }

            using var reader = new StreamReader(context.Request.InputStream);
            var key = HttpUtility.ParseQueryString(await reader.ReadToEndAsync())["key"];
            Console.WriteLine($"{context.Request.HttpMethod} {context.Request.Url?.AbsolutePath} key={key}");

            var reply = new XElement("TicketResponse",
                new XElement("ErrorMessage", Refusal));
            var body = Encoding.UTF8.GetBytes(reply.ToString());
            context.Response.ContentType = "application/xml";
            await context.Response.OutputStream.WriteAsync(body);
            context.Response.Close();
        }
    }

    public static async Task Main(string[] args)
    {
        var prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:5090/";
        using var listener = Start(prefix);
        Console.WriteLine($"Ticket server stand-in refusing every request on {prefix}");
        await Task.Delay(Timeout.Infinite);
    }
}
