/*
 * Checks the path from account to game: registering and logging in against the user table, the
 * test buttons, the lobby's room list and score, creating or joining rooms, and what the game
 * scene sets up. Accounts get fresh random names, so tests do not meet old rows; Sql lets a test
 * change a row directly. Scenes are checked through Engine.sceneName, and the lobby's rooms come
 * from the host's room command, given a name and a player count.
 */
using System;
using System.Linq;
using MySql.Data.MySqlClient;
using Photon.Pun;
using UnityEngine;
using Xunit;

// Accounts in MariaDB, log in, the test buttons, lobby, rooms and the game's setup.
public class StartTests
{
    /// <summary>
    /// "t" plus the first 12 hex digits of a new GUID: a 13-character name.
    /// </summary>
    static string NewAccount() => "t" + Guid.NewGuid().ToString("N").Substring(0, 12);

    static Host Register(string account, string password)
    {
        var host = new Host();
        host.Execute("type Account " + account);
        host.Execute("type Password " + password);
        host.Execute("click Register");
        return host;
    }

    static void Sql(string sql, string account)
    {
        // Opens its own connection and binds the account to the @account parameter.
        using var connection = Tool.CreateMysqlConnection();
        connection.Open();
        var command = new MySqlCommand(sql, connection);
        command.Parameters.AddWithValue("account", account);
        command.ExecuteNonQuery();
    }

    [Fact]
    public void RegisterAddsAccountWithFiveZeroScores()
    {
        string account = NewAccount();
        Register(account, "pw");
        Assert.Contains("TipText: sucess to create account:" + account, Host.Show("TipText"));
        using var connection = Tool.CreateMysqlConnection();
        connection.Open();
        var command = new MySqlCommand("select * from user where account=@account", connection);
        command.Parameters.AddWithValue("account", account);
        using var reader = command.ExecuteReader();
        Assert.True(reader.Read());
        Assert.NotEqual("pw", reader.GetString("password")); // kept hashed, not in plain text
        // recentScore1 to recentScore5 all start at 0.
        Assert.All(Enumerable.Range(1, 5), i => Assert.Equal(0, reader.GetInt32("recentScore" + i)));
    }

    [Fact]
    public void LoginNeedsTheRightPassword()
    {
        string account = NewAccount();
        var host = Register(account, "right");
        host.Execute("type Password wrong");
        host.Execute("click Login");
        host.Execute("wait 0.5");
        // A wrong password keeps the player on the start scene, unconnected; the right one reaches
        // the lobby with the account as nickname.
        Assert.Equal("StartScene", Engine.sceneName);
        Assert.False(PhotonNetwork.IsConnected);

        host.Execute("type Password right");
        host.Execute("click Login");
        host.Execute("wait 0.5");
        Assert.Equal("LobbyScene", Engine.sceneName);
        Assert.True(PhotonNetwork.IsConnected);
        Assert.Equal(account, PhotonNetwork.LocalPlayer.NickName);
    }

    [Fact]
    public void TestButtonJoinsRoomTestThenGameSceneAfterThreeSeconds()
    {
        var host = new Host();
        host.Execute("click JoinTestAsMothership");
        host.Execute("wait 2.5");
        // At 2.5 s the test button has signed in as "a" and joined room Test, but the start scene
        // still shows; by 3.5 s the game scene is loaded.
        Assert.Equal(("a", "Test", "StartScene"), (PhotonNetwork.LocalPlayer.NickName, PhotonNetwork.CurrentRoom?.Name, Engine.sceneName));
        host.Execute("wait 1");
        Assert.Equal("GameScene", Engine.sceneName);
    }

    [Fact]
    public void LobbyListsRoomsWithPlayersAndSumsTheScore()
    {
        string account = NewAccount();
        var host = Register(account, "pw");
        // Scores 1 to 5 sum to the 15 the lobby must show.
        Sql("update user set recentScore1=1, recentScore2=2, recentScore3=3, recentScore4=4, recentScore5=5 where account=@account", account);
        host.Execute("room Alpha 2");
        // A room with 0 players is not listed, so only Alpha appears.
        host.Execute("room Empty 0");
        host.Execute("click Login");
        host.Execute("wait 0.5");
        Assert.Equal("Alpha", Assert.Single(GameObject.FindGameObjectsWithTag("room")).name);
        Assert.Contains("Score: Score:15", Host.Show("Score"));

        host.Execute("room Beta 1");
        host.Execute("click Refresh");
        // Beta appears only after Refresh. Names are sorted because FindGameObjectsWithTag
        // promises no order.
        Assert.Equal(new[] { "Alpha", "Beta" }, GameObject.FindGameObjectsWithTag("room").Select(g => g.name).OrderBy(n => n));
    }

    [Fact]
    public void LobbyWithoutConnectionGoesBackToStartScene()
    {
        new Host();
        Engine.pendingScene = "LobbyScene";
        // Entering the lobby without a Photon connection sends the player back to the start within
        // 0.2 s.
        Engine.Run(0.2f);
        Assert.Equal("StartScene", Engine.sceneName);
    }

    [Fact]
    public void CreateOrJoinRoomThenStartAndRestart()
    {
        var host = Register(NewAccount(), "pw");
        host.Execute("click Login");
        host.Execute("wait 0.5");
        host.Execute("type RoomName Mine");
        host.Execute("click Create");
        // The room's creator is master client. Start loads the game within a second, and Restart
        // returns to the room.
        Assert.Equal(("RoomScene", "Mine", true), (Engine.sceneName, PhotonNetwork.CurrentRoom.Name, PhotonNetwork.IsMasterClient));
        host.Execute("click Start");
        host.Execute("wait 1");
        Assert.Equal("GameScene", Engine.sceneName);
        host.Execute("click Restart");
        Assert.Equal("RoomScene", Engine.sceneName);

        host = Register(NewAccount(), "pw");
        host.Execute("room Alpha 2");
        host.Execute("click Login");
        host.Execute("wait 0.5");
        host.Execute("click Alpha");
        // Joining Alpha does not make the player master client, and after Start the joiner has no
        // restart button.
        Assert.Equal(("RoomScene", "Alpha", false), (Engine.sceneName, PhotonNetwork.CurrentRoom.Name, PhotonNetwork.IsMasterClient));
        host.Execute("click Start");
        host.Execute("wait 4");
        Assert.False(Play.Me.restartButton.activeSelf);
    }

    [Fact]
    public void GameSceneSetsUpMapPlanetsShipAndAIGate()
    {
        Play.Game();
        // Expects all four boundaries, 20 planets with IDs 1 to 20, each solid or a neutron star,
        // the mothership within ±30, and the AI gatekeeper AIplayer:0 at the origin.
        Assert.Equal(4, new[] { "bottomBoundary", "topBoundary", "leftBoundary", "rightBoundary" }.Count(n => GameObject.Find(n) != null));
        var planets = Play.All<PlanetController>();
        Assert.Equal(Enumerable.Range(1, 20), planets.Select(p => p.planetID).OrderBy(i => i));
        Assert.All(planets, p => Assert.True(p is SolidPlanetController || p is NeutronStarController));
        Assert.IsType<MothershipController>(Play.Me.selfCharacterController);
        Vector3 ship = Play.Me.selfCharacterObject.transform.position;
        Assert.InRange(ship.x, -30, 30);
        Assert.InRange(ship.y, -30, 30);
        Assert.Equal("AIplayer:0", GatekeeperController.instance.selfPlayer);
        Assert.Equal(Vector3.zero, GatekeeperController.instance.transform.position);
    }

    [Fact]
    public void GatekeeperNickPlaysTheGateWithThreePlanets()
    {
        Play.Game("JoinTestAsGatekeeper");
        Assert.Same(PhotonNetwork.LocalPlayer, GatekeeperController.instance.selfPlayer);
        Assert.Same(GatekeeperController.instance, Play.Me.selfCharacterController);
        // Joining as gatekeeper makes the local player the gate, with three planets of ID 0 and a
        // single gatekeeper.
        Assert.Equal(3, Play.All<PlanetController>().Count(p => p.planetID == 0));
        Assert.Single(Play.All<GatekeeperController>());
    }

    [Fact]
    public void GameSceneWithoutRoomGoesBackToLobby()
    {
        new Host();
        // Connected but in no room, the game scene sends the player back to the lobby.
        PhotonNetwork.ConnectUsingSettings();
        Engine.pendingScene = "GameScene";
        Engine.Run(0.2f);
        Assert.Equal("LobbyScene", Engine.sceneName);
    }
}
