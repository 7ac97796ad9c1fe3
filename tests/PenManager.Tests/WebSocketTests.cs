using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using Agent.Models;
using Newtonsoft.Json.Linq;
using Xunit;

namespace PenManager.Tests
{
    [Collection("App")]
    public class WebSocketTests
    {
        private readonly AppFixture app;

        public WebSocketTests(AppFixture app)
        {
            this.app = app;
        }

        private static JObject Send(JObject message)
        {
            using (var ws = new ClientWebSocket())
            {
                // Each Send opens its own connection, blocks on every step and reads one reply
                // before closing.
                ws.ConnectAsync(new Uri("ws://127.0.0.1:8899/"), CancellationToken.None).Wait();
                byte[] data = Encoding.UTF8.GetBytes(message.ToString());
                ws.SendAsync(new ArraySegment<byte>(data), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
                // Only one receive is made, so the reply must arrive in a single message of at
                // most 64 KiB.
                var buffer = new byte[65536];
                var result = ws.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).Result;
                return JObject.Parse(Encoding.UTF8.GetString(buffer, 0, result.Count));
            }
        }

        private static string Png()
        {
            using (var bmp = new Bitmap(20, 20))
            using (var ms = new MemoryStream())
            {
                // A blank 20 by 20 PNG, base64-encoded, is enough for both image fields of the
                // command.
                bmp.Save(ms, ImageFormat.Png);
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        private static JObject ClipboardCommand()
        {
            // Two dots in the program's own 17-byte form.
            var dots = new Stroke();
            dots.dots.Add(new CDot(10, 10) { Force = 512, Timestamp = 1000 });
            dots.dots.Add(new CDot(30, 25) { Force = 512, Timestamp = 1005 });
            // dotCount matches the two dots packed in the base64 blob.
            var stroke = new JObject { { "startTime", 1000L }, { "dotCount", 2 }, { "dots", Convert.ToBase64String(dots.GetDotBlob()) },
                { "color", -16777216L }, { "penTipType", 0 }, { "strokeType", 0 }, { "thickness", 1.0f } };
            return new JObject
            {
                { "cmd", "clipboard" },
                { "ndpPageData", new JObject { { "section", 3 }, { "owner", 27 }, { "bookCode", 603 }, { "pageNumber", 1 }, { "strokes", new JArray(stroke) } } },
                { "backgroundRect", new JArray(0, 0, 100, 100) },
                { "transparentBgWithStrokes", Png() },
                { "backgroundImageWithStrokes", Png() },
            };
        }

        [Fact]
        public void SignedInPageGetsItsClipboardAndThePortClosesAtSignOut()
        {
            app.UI(() => app.Main.GuestLogin());

            JObject reply = Send(ClipboardCommand());
            Assert.Equal("clipboard", (string)reply["cmd"]);
            Assert.True((bool)reply["result"]);
            Assert.Equal("success", (string)reply["message"]);

            JObject withoutImages = ClipboardCommand();
            // Without both image fields the server replies with result false and its
            // missing-properties message.
            withoutImages.Remove("transparentBgWithStrokes");
            withoutImages.Remove("backgroundImageWithStrokes");
            JObject missing = Send(withoutImages);
            Assert.False((bool)missing["result"]);
            Assert.Equal("some properties are missing", (string)missing["message"]);

            app.UI(() => app.Main.Logout(false));
            // After sign-out nothing listens on the port, so connecting throws.
            Assert.Throws<SocketException>(() => new TcpClient("127.0.0.1", 8899));
        }

        [Fact]
        public void SecondServerOnTheSamePortIsRefused()
        {
            app.UI(() => app.Main.GuestLogin());
            // The signed-in program already holds the port, so a second server's SetServer returns
            // false.
            Assert.False(new Agent.WebSocketServer().SetServer("127.0.0.1", 8899));
        }
    }
}
