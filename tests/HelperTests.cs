/*
 * Checks small helpers outside the gate logic: Serializable's byte-array round trip and
 * WrapToHash, player lookup by name, SerVector3's conversions, the chat demo's channel display and
 * app-id warning, and how AppSettings.GetChatSettings copies its fields.
 */
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Photon.Chat.Demo;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HelperTests
{
    // Serializable helpers and SerVector3
    [Fact]
    public void ByteArrayRoundTripAndWrapToHash()
    {
        var list = new List<int> { 3, 1, 4 };
        Assert.Equal(list, (List<int>)Serializable.ByteArrayToObject(Serializable.ObjectToByteArray(list)));
        var names = new[] { "x", "y" };
        Assert.Equal(names, (string[])Serializable.ByteArrayToObject(Serializable.ObjectToByteArray(names)));

        // WrapToHash reads alternating keys and values, so four items give two entries.
        Hashtable hash = Serializable.WrapToHash(new object[] { "a", 1, "b", 2 });
        Assert.Equal(2, hash.Count);
        Assert.Equal(1, hash["a"]);
        Assert.Equal(2, hash["b"]);
    }

    [Fact]
    public void GetPlayerByNameFindsRoomPlayer()
    {
        new Host();
        // Connecting and creating room "R" gives a player list, so lookups have players to search.
        PhotonNetwork.ConnectUsingSettings();
        PhotonNetwork.CreateRoom("R");
        PhotonNetwork.LocalPlayer.NickName = "a";
        var bob = PhotonNetwork.AddRemotePlayer("bob");
        // Leading and trailing spaces in the name are ignored; an unknown name gives null.
        Assert.Same(bob, " bob ".GetPlayerByName());
        Assert.Same(PhotonNetwork.LocalPlayer, "a".GetPlayerByName());
        Assert.Null("carol".GetPlayerByName());
    }

    [Fact]
    public void SerVector3ConvertsAndSerializes()
    {
        SerVector3 s = new Vector3(1.5f, -2f, 3f);
        Vector3 v = s;
        Assert.Equal((1.5f, -2f, 3f), (v.x, v.y, v.z));
        var back = (SerVector3)Serializable.ByteArrayToObject(Serializable.ObjectToByteArray(s));
        Assert.Equal((1.5f, -2f, 3f), (back.x, back.y, back.z));
    }

    // Chat demo pieces
    [Fact]
    public void ChatShowsSelectedChannel()
    {
        var host = new Host();
        host.Execute("chat lobby");
        Assert.Contains("Channel: lobby", Host.Show(""));
        Assert.Equal("lobby", Host.Find("Channel:lobby").GetComponentInChildren<Text>().text);
    }

    [Fact]
    public void AppIdCheckerWarnsWithoutChatAppId()
    {
        var settings = PhotonNetwork.PhotonServerSettings.AppSettings;
        // AppIdChat lives on shared settings, so it is saved and restored in finally for the tests
        // that run later.
        var saved = settings.AppIdChat;
        try
        {
            settings.AppIdChat = "";
            var host = new Host();
            host.Execute("chat lobby");
            host.Execute("wait 0.1");
            var checker = Object.FindObjectOfType<ChatAppIdCheckerUI>();
            Assert.Contains("WARNING", checker.Description.text);
            // With an id set, the checker clears its warning within 0.1 s.
            settings.AppIdChat = "some-id";
            host.Execute("wait 0.1");
            Assert.Equal("", checker.Description.text);
        }
        finally { settings.AppIdChat = saved; }
    }

    [Fact]
    public void GetChatSettingsCarriesAppSettings()
    {
        var app = new AppSettings
        {
            AppIdChat = "chat", AppVersion = "1.2", FixedRegion = "eu", Server = "ns.local", Port = 5058,
            Protocol = ConnectionProtocol.Tcp, NetworkLogging = DebugLevel.INFO, ProxyServer = "proxy",
            EnableProtocolFallback = false,
        };
        var chat = app.GetChatSettings();
        Assert.Equal(("chat", "1.2", "eu", "ns.local", "proxy"), (chat.AppIdChat, chat.AppVersion, chat.FixedRegion, chat.Server, chat.ProxyServer));
        // The port is given as an int and must come back as the ushort 5058.
        Assert.Equal((ushort)5058, chat.Port);
        Assert.Equal(ConnectionProtocol.Tcp, chat.Protocol);
        Assert.Equal(DebugLevel.INFO, chat.NetworkLogging);
        Assert.False(chat.EnableProtocolFallback);

        app.FixedRegion = null;
        app.Server = "";
        chat = app.GetChatSettings();
        Assert.Null(chat.FixedRegion);
        Assert.Null(chat.Server);
        app.FixedRegion = "";
        Assert.Null(app.GetChatSettings().FixedRegion);
    }
}
