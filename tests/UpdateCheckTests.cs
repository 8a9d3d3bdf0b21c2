// Update check: PlayerManager fetches its version list over HTTP (WWW, from its fixed URL, sent here to a server on
// this machine through the http_proxy variable), compares the versions, and the menu's UpdateBanner shows itself or
// goes; a click on it opens the store page.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using Xunit;

public class UpdateCheckTests : GameTest {
    // HttpListener matches a request by its URL's host and port, which for a proxy's request are the version server's:
    // only a listener on all interfaces ("+") would take it. This server listens on 127.0.0.1 alone.
    readonly TcpListener m_server = new TcpListener(IPAddress.Loopback, 0);
    /// <summary>
    /// Kept to restore in Dispose, so later tests see the machine's own proxy setting.
    /// </summary>
    readonly string m_proxy = Environment.GetEnvironmentVariable("http_proxy");
    readonly List<string> m_requests = new List<string>();
    int m_status;
    string m_body;

    public UpdateCheckTests() {
        m_server.Start();
        // Accepting starts before the proxy variable points here, so no request arrives unheard.
        m_server.BeginAcceptTcpClient(Answer, null);
        // Port 0 lets the OS choose a free port, which is readable only after Start.
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + ((IPEndPoint)m_server.LocalEndpoint).Port);
    }

    public override void Dispose() {
        Environment.SetEnvironmentVariable("http_proxy", m_proxy);
        m_server.Stop();
        base.Dispose();
    }

    // The version server: every request gets the status and body the test set; the request lines are kept.
    void Answer(IAsyncResult result) {
        TcpClient client;
        try {
            client = m_server.EndAcceptTcpClient(result);
            // Re-armed before answering, so a second request is accepted while this one is served.
            m_server.BeginAcceptTcpClient(Answer, null);
        }
        catch (Exception) {
            // After Stop, EndAcceptTcpClient throws, and that ends the loop.
            return;     // stopped
        }
        using (client) {
            NetworkStream stream = client.GetStream();
            StreamReader reader = new StreamReader(stream, Encoding.ASCII);
            string line = reader.ReadLine();
            // Callbacks run on pool threads, so additions are locked.
            lock (m_requests) {
                m_requests.Add(line);
            }
            // The headers end at the first empty line, or at null when the stream closes.
            while (!string.IsNullOrEmpty(line)) {
                line = reader.ReadLine();
            }
            // Serve must have been called before the request, since a null body throws here.
            byte[] data = Encoding.UTF8.GetBytes(m_body);
            // Content-Length counts the UTF-8 bytes, and any status but 200 is labelled Not Found.
            byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + m_status + " " + (m_status == 200 ? "OK" : "Not Found")
                + "\r\nContent-Type: text/plain\r\nContent-Length: " + data.Length + "\r\nConnection: close\r\n\r\n");
            stream.Write(head, 0, head.Length);
            stream.Write(data, 0, data.Length);
        }
    }

    // What the version server answers: the status and the body ("|" for a tab).
    void Serve(int status, string body) {
        m_status = status;
        m_body = body.Replace("|", "\t");
    }

    [Fact]
    public void ANewerVersionShowsTheBannerAndItsClickOpensTheStore() {
        Serve(200, "en|1|5|https://store.example/en\nde|1|1|https://store.example/de\n");
        Boot("8.0 click UpdateBanner");
        RunTo(1f);
        // Through a proxy the request line carries the absolute URL, so the fixed address shows
        // here. Only one check is made.
        Assert.Equal("GET http://lunaland.example/version_Android.txt HTTP/1.1", Assert.Single(m_requests));
        Assert.True(PlayerManager.GetInstance.UpdateAvailable);
        Assert.Equal(PlayerManager.UpdateCheck.Checked, PlayerManager.GetInstance.UpdateChecked);
        // The "de" line, 1.1, is the one compared, and it gives a sub version.
        Assert.True(Logged("NEW SUB VERSION AVAILABLE FOR de"));
        GameObject banner = GameObject.Find("UpdateBanner");
        Assert.True(banner.renderer.enabled);
        Assert.True(banner.collider.enabled);
        Assert.False(Logged("OpenURL"));
        RunTo(8.5f);
        Assert.True(Logged("[Application] OpenURL market://details?id=com.teldarix.wimmelburg"));   // the store of the tablet
    }

    [Theory]
    [InlineData(200, "de|2|0|https://store.example/de", PlayerManager.UpdateCheck.Checked, true, "NEW MAIN VERSION AVAILABLE FOR de")]
    [InlineData(200, "de|1|0|https://store.example/de", PlayerManager.UpdateCheck.Checked, false, "Version Check complete!")]
    [InlineData(200, "de|0|9|https://store.example/de", PlayerManager.UpdateCheck.Checked, false, "Version Check complete!")]
    [InlineData(200, "en|2|0|https://store.example/en", PlayerManager.UpdateCheck.Error, false, "Language not found in online list")]
    [InlineData(200, "de|1|x|https://store.example/de", PlayerManager.UpdateCheck.Error, false, "Unexpected online versions... 1, x")]
    [InlineData(200, "de|2|0", PlayerManager.UpdateCheck.Error, false, "Online version check: Parsing error...")]
    [InlineData(404, "", PlayerManager.UpdateCheck.Error, false, "Connection/Server error:\n404 Not Found")]
    public void TheBannerStaysOnlyForANewerVersion(int status, string body, PlayerManager.UpdateCheck check, bool shown, string log) {
        Serve(status, body);
        Boot();
        RunTo(1f);
        Assert.Equal(check, PlayerManager.GetInstance.UpdateChecked);
        Assert.Equal(shown, PlayerManager.GetInstance.UpdateAvailable);
        Assert.True(Logged(log));
        Assert.True(Logged("Update checked... " + check + " -> Available: " + shown));
        GameObject banner = GameObject.Find("UpdateBanner");
        // Without an update the banner is gone, not just hidden.
        Assert.Equal(shown, banner != null);
    }
}
