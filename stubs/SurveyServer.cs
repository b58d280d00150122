// Stand-in for the game's survey server: an HTTP server on this machine that takes each posted
// JSON body, keeps it and prints it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

public class SurveyServer : IDisposable {
    readonly HttpListener listener = new HttpListener();
    public readonly List<string> Bodies = new List<string>();

    /// <summary>Listens at a base address such as http://localhost:5080/.</summary>
    public SurveyServer(string baseAddress) {
        listener.Prefixes.Add(baseAddress);
        listener.Start();
        listener.BeginGetContext(Take, null);
    }

    void Take(IAsyncResult result) {
        HttpListenerContext context;
        try { context = listener.EndGetContext(result); } catch (Exception) { return; }
        listener.BeginGetContext(Take, null);
        var body = new StreamReader(context.Request.InputStream).ReadToEnd();
        lock (Bodies) Bodies.Add(body);
        Console.WriteLine("Survey server: " + context.Request.Url.AbsolutePath + " " + body);
        context.Response.StatusCode = 200;
        context.Response.Close();
    }

    public void Dispose() { listener.Close(); }
}
