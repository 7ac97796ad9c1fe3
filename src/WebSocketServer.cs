using System;
using System.Net;
using Newtonsoft.Json.Linq;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace Agent
{
    /// <summary>
    /// Web socket server for local web pages: each text message is a JSON object with "cmd",
    /// handed to ClipboardController, and the JObject it returns is sent back.
    /// </summary>
    public class WebSocketServer
    {
        private WebSocketSharp.Server.WebSocketServer server;

        public bool SetServer(string ip, int port)
        {
            try
            {
                server = new WebSocketSharp.Server.WebSocketServer(IPAddress.Parse(ip), port);
                server.AddWebSocketService<ClipboardService>("/");
                server.Start();
                return server.IsListening;
            }
            catch (Exception ex)
            {
                Console.WriteLine("WebSocketServer: " + ex.Message);
                server = null;
                return false;
            }
        }

        public void Close()
        {
            if (server != null)
            {
                server.Stop();
                server = null;
            }
        }

        private class ClipboardService : WebSocketBehavior
        {
            protected override void OnMessage(MessageEventArgs e)
            {
                JObject json = JObject.Parse(e.Data);
                Send(ClipboardController.Instance.MakeClipboard((string)json["cmd"], json).ToString());
            }
        }
    }
}
