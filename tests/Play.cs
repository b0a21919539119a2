using Photon.Pun;
using UnityEngine;

/// <summary>Starts games through the example host, as a player would, and finds what the tests look at.</summary>
static class Play
{
    public static Host Game(string button = "JoinTestAsMothership")
    {
        Random.source = new System.Random(7);
        var host = new Host();
        host.Execute("click " + button);
        host.Execute("wait 5");
        if (PlayerController.playerPair.TryGetValue("AIplayer:0", out var ai))
            ai.aiController.animator.enabled = false; // the AI gatekeeper stops exploring and firing: only what a test does happens
        host.Execute("wait 3"); // rays and bullets already fired are over
        return host;
    }

    public static PlayerController Me => PlayerController.playerPair[PhotonNetwork.LocalPlayer];

    public static T[] All<T>() where T : Object => Object.FindObjectsOfType<T>();

    /// <summary>Puts the player's ship just beside a planet and lets the frames run.</summary>
    public static void Visit(Host host, PlanetController planet, float seconds = 0.3f)
    {
        Me.selfCharacterObject.transform.position = planet.transform.position + new Vector3(1.2f, 0, 0);
        host.Execute("wait " + seconds.ToString(System.Globalization.CultureInfo.InvariantCulture));
    }
}
