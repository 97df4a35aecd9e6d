/*
 * ClientTests runs TCP_Client against a real loopback socket: the test writes the port into the
 * client's connection file, and the accepted peer then plays the server, sending text or closing.
 * HighlightTests builds a small globe of named countries and cities, presses HighlightTest's
 * [Button] methods through reflection, and checks the names the globe stub records in shown.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using WPM;
using Xunit;

public class ClientTests : SceneTest
{
    readonly TCP_Client client;
    readonly TcpClient peer;
    bool connected;

    /// <summary>
    /// The listener is up before the client starts.
    /// </summary>
    public ClientTests()
    {
        // Port 0 lets the OS choose a free port. The port is read back and written into the
        // ConnectionData file that the client reads.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Application.streamingAssetsPath = Directory.CreateTempSubdirectory().FullName;
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        File.WriteAllText(Path.Combine(Application.streamingAssetsPath, "ConnectionData.txt"), $"{{\"IP\":\"127.0.0.1\",\"PORT\":{port}}}");
        var go = new GameObject("Client");
        client = go.AddComponent<TCP_Client>();
        client.tcp_server_message = go.AddComponent<Text>();
        client.OnConnected = new UnityEvent();
        client.OnConnected.AddListener(() => connected = true);

        // The frames let the client's Start run before the listener is asked to accept.
        Frames(2);

        var accept = listener.AcceptTcpClientAsync();
        // The 5-second bound makes a failed connect fail the test instead of hanging it.
        Assert.True(accept.Wait(5000));
        peer = accept.Result;
        peer.ReceiveTimeout = 5000;
        // Stopping the listener leaves the accepted peer connection open.
        listener.Stop();
    }

    /// <summary>
    /// Sends once the receive thread has connected, and returns what was logged.
    /// </summary>
    string Send(string message)
    {
        // The loop tries up to 250 times, 20 ms apart, so it gives up after about 5 seconds.
        for (int i = 0; i < 250; i++, Thread.Sleep(20))
        {
            var log = Logged(() => client.SendMessageToServer(message));
            if (log != "")
            {
                return log;
            }
        }
        return "";
    }

    string TextAfter(string sent)
    {
        var previous = client.tcp_server_message.text;
        peer.GetStream().Write(System.Text.Encoding.ASCII.GetBytes(sent));
        // The loop only notices a change of text, so two calls in a row must send different
        // strings, as "hi" and "yo" do.
        for (int i = 0; i < 250 && client.tcp_server_message.text == previous; i++, Thread.Sleep(20))
        {
            Frames(1);
        }
        return client.tcp_server_message.text;
    }

    [Fact]
    public void StartConnectsToTheFilesPortAndFiresOnConnected()
    {
        Assert.True(connected);
        Assert.Equal(((IPEndPoint)peer.Client.LocalEndPoint).Port, client.connectionData.PORT);
    }

    [Fact]
    public void ServerTextReplacesTheShownText()
    {
        Assert.Equal("hi\n", TextAfter("hi"));
        Assert.Equal("yo\n", TextAfter("yo"));
    }

    [Fact]
    public void SendMessageToServerSendsAscii()
    {
        Assert.Contains("sent", Send("hello"));

        var bytes = new byte[16];
        Assert.Equal("hello", System.Text.Encoding.ASCII.GetString(bytes, 0, peer.GetStream().Read(bytes)));
    }

    [Fact]
    public void EmptyMessageIsDropped()
    {
        // Sending "x" first waits for the connection, so the empty log that follows comes from
        // dropping "", not from being unconnected.
        Send("x");

        Assert.Equal("", Logged(() => client.SendMessageToServer("")));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ReceiveThreadEndsWhenTheServerClosesOrResets(bool reset)
    {
        var thread = (Thread)typeof(TCP_Client).GetField("clientReceiveThread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(client);
        // A timeout of 0 resets the connection; -1 closes it as usual.
        peer.Client.Close(reset ? 0 : -1);

        Assert.True(thread.Join(5000));
    }
}

public class HighlightTests : SceneTest
{
    readonly WorldMapGlobe globe;
    readonly HighlightTest tools;

    public HighlightTests()
    {
        globe = new GameObject("Globe").AddComponent<WorldMapGlobe>();
        globe.countries.AddRange(new[] { "France", "Germany", "Hungary" }.Select(name => new Country { name = name }));
        // Barcelona is city 1 and is given the position (2, 41, 0), which the test expects the
        // marker clone to take.
        globe.cities.AddRange(new[] { "Paris", "Barcelona" }.Select(name => new City { name = name, gameObject = new GameObject(name) }));
        globe.cities[1].gameObject.transform.position = new Vector3(2, 41, 0);
        new GameObject("MarkerPrefab");
        tools = new GameObject("Tools").AddComponent<HighlightTest>();
    }

    /// <summary>
    /// As the inspector presses a [Button] method.
    /// </summary>
    void Press(string button)
    {
        // The lookup searches only non-public instance methods.
        var method = typeof(HighlightTest).GetMethod(button, BindingFlags.Instance | BindingFlags.NonPublic);
        Assert.NotNull(method.GetCustomAttribute<ButtonAttribute>());
        method.Invoke(tools, null);
    }

    [Fact]
    public void HighlightHUBlinksAndFliesToHungary()
    {
        Press("HighlightHU");

        Assert.Equal(new[] { "BlinkCountry Hungary", "FlyToCountry Hungary" }, globe.shown);
    }

    [Fact]
    public void HighlightCityShowsBarcelonaAndPlacesAMarkerThere()
    {
        Press("HighlightCity");

        Assert.Equal(new[] { "BlinkCity Barcelona", "HighlightCity Barcelona", "FlyToCity Barcelona" }, globe.shown);
        Assert.Equal(new Vector3(2, 41, 0), GameObject.Find("MarkerPrefab(Clone)").transform.position);
    }

    [Fact]
    public void PrintCityIndexLogsTheTrimmedNamesIndex()
    {
        tools.city = " Barcelona ";
        // Trim strips the line break that the console log adds.
        Assert.Equal("1", Logged(() => Press("PrintCityIndex")).Trim());

        tools.city = "Atlantis";
        Assert.Equal("-1", Logged(() => Press("PrintCityIndex")).Trim());
    }

    [Fact]
    public void HighlightIndexMovesOnEvery085SecondsUntilStop()
    {
        Press("HighlightIndex");
        // Two frames of 0.5 s give one second of game time. The four frames after STOP, two more
        // seconds, must add nothing to shown.
        Frames(2, 0.5f);
        Press("STOP");
        Frames(4, 0.5f);

        Assert.Equal(2, tools.index);
        Assert.Equal(new[] { "BlinkCountry Germany", "FlyToCountry Germany", "BlinkCountry Hungary", "FlyToCountry Hungary" }, globe.shown);
    }
}
