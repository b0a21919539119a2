/*
 * Sets up a match scene once a Photon room exists. It clears the static player registry, lets the
 * master client scatter planets, spawns each local player's ship with one-second staggering, and
 * builds four walls around the rectangle between startBoundary and endBoundary. A gate character
 * is spawned in one of two ways. It becomes a player's own ship when the local nickname matches
 * the compared literal and no gatekeeper exists yet. Otherwise the master client spawns it under
 * an AI label after the player loop. Spawned players and characters learn their owner through
 * SelfPlayer RPCs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;
using ExitGames.Client.Photon;

using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.UI;

public class GameSceneManager : MonoBehaviourPunCallbacks
{
    public GameObject startBoundary;
    public GameObject endBoundary;
    public GameObject boundaryObject;
    
    public float planetSpawnDensity;


    void Start()
    {
        // Without a room, for example when this scene is opened directly, the lobby loads instead
        // and nothing is set up.
        if(PhotonNetwork.CurrentRoom == null)
        {
            SceneManager.LoadScene("LobbyScene");
            return;
        }
        // The owner map and counters are static and survive scene loads, so they are reset before
        // anything spawns.
        PlayerController.playerPair.Clear();
        PlayerController.playerAmount = 0;
        PlayerController.aiAmount = 0;
        // PhotonNetwork.Instantiate replicates to every client, so only the master spawns planets
        // to avoid one set per client.
        if (PhotonNetwork.LocalPlayer.IsMasterClient)
        {
            InitPlanet();
        }
        StartCoroutine(InitCharacter());

        InitMap();
    }

    void Update()
    {

    }

    public void InitMap()
    {
        Vector3 boundaryObjectSize = boundaryObject.transform.localScale;
        // mapSize is the offset between the two corner markers; for example, start (0,0) and end
        // (100,50) give 100 by 50.
        Vector3 mapSize = endBoundary.transform.position - startBoundary.transform.position;
        GameObject bottomBoundary = Instantiate(boundaryObject, new Vector3(startBoundary.transform.position.x-boundaryObjectSize.x, startBoundary.transform.position.y - boundaryObjectSize.y, 0), Quaternion.identity);
        GameObject topBoundary = Instantiate(boundaryObject, new Vector3(startBoundary.transform.position.x - boundaryObjectSize.x, endBoundary.transform.position.y, 0), Quaternion.identity);
        GameObject leftBoundary = Instantiate(boundaryObject, new Vector3(startBoundary.transform.position.x-boundaryObjectSize.x, startBoundary.transform.position.y - boundaryObjectSize.y, 0), Quaternion.identity);
        GameObject rightBoundary = Instantiate(boundaryObject, new Vector3(startBoundary.transform.position.x + mapSize.x, startBoundary.transform.position.y, 0), Quaternion.identity);

        // Horizontal walls reach one wall thickness past each side so they cover the corners; with
        // a map width of 100 and a thickness of 2 they are 104 wide.
        bottomBoundary.transform.localScale = new Vector3(mapSize.x+ 2 * boundaryObjectSize.x, boundaryObjectSize.y, 1);
        topBoundary.transform.localScale = new Vector3(mapSize.x + 2 * boundaryObjectSize.x, boundaryObjectSize.y, 1);
        // Vertical walls are the map height plus one thickness; for example, 50 + 2 gives 52.
        leftBoundary.transform.localScale = new Vector3(boundaryObjectSize.x, mapSize.y + boundaryObjectSize.y, 1);
        rightBoundary.transform.localScale = new Vector3(boundaryObjectSize.x, mapSize.y + boundaryObjectSize.y, 1);

        bottomBoundary.name = "bottomBoundary";
        topBoundary.name = "topBoundary";
        leftBoundary.name = "leftBoundary";
        rightBoundary.name = "rightBoundary";
    }

    public void InitPlanet()
    {
        // The planet count comes from the diagonal length times the density, not from the area.
        // For example, a 100 by 50 map has a diagonal of about 111.8, and density 0.5 truncates to
        // 55.
        int totalArea= (int)((endBoundary.transform.position - startBoundary.transform.position).magnitude* planetSpawnDensity);
        // Starting at 1 spawns totalArea - 1 planets with IDs 1 to totalArea - 1. A totalArea of 0
        // or 1 spawns none.
        for (int i = 1; i < totalArea; i++)
        {

            float x = Random.Range(startBoundary.transform.position.x, endBoundary.transform.position.x);
            float y = Random.Range(startBoundary.transform.position.y, endBoundary.transform.position.y);

            PlanetController spawnPlanetController;
            // The int overload of Random.Range excludes its maximum, so 8 of the 10 values give a
            // regular planet (about 80 percent) and the rest give a neutron star.
            if(Random.Range(0, 10) < 8)
            {
                spawnPlanetController = PhotonNetwork.Instantiate("Planet", new Vector3(x, y, 0), Quaternion.identity).GetComponent<PlanetController>();
            }
            else
            {
                spawnPlanetController = PhotonNetwork.Instantiate("NeutronStar", new Vector3(x, y, 0), Quaternion.identity).GetComponent<PlanetController>();
            }
                spawnPlanetController.planetID = i;
        }
    }
    IEnumerator InitCharacter()
    {
        
        // Every client walks the same player list but spawns only itself. The wait after each
        // entry delays a player by their index; for example, the third player waits 2 seconds.
        foreach (Player player in PhotonNetwork.PlayerList)
        {
            //spawn
            if (player.IsLocal)
            {
                SpawnPlayer();
            }
            
            yield return new WaitForSeconds(1f);
        }

        // SpawnGate runs on every client after the loop, but it returns early except on the
        // master, or when a gatekeeper has already set the static instance.
        SpawnGate();


    }
    public void SpawnPlayer()
    {
        float x, y;
        // A ship spawns unless the local nickname equals the compared literal while no gatekeeper
        // exists; in that case this player takes the gate role instead.
        if (PhotonNetwork.LocalPlayer.NickName != "b" || GatekeeperController.instance!=null)
        {
            x = Random.Range(startBoundary.transform.position.x, endBoundary.transform.position.x);
            y = Random.Range(startBoundary.transform.position.y, endBoundary.transform.position.y);
            // The object is instantiated at the origin, and then only selfCharacterObject is moved
            // to the random point.
            PlayerController spawnPlayer = PhotonNetwork.Instantiate("PlayerMothership", Vector3.zero, Quaternion.identity).GetComponent<PlayerController>();
            spawnPlayer.selfCharacterObject.transform.position = new Vector3(x, y, 0);
            // Both the player and its character receive the owner by RPC, so every client's copies
            // know it.
            Tool.RpcUploadInfo(spawnPlayer.photonView, "RpcPlayerChange", "SelfPlayer", PhotonNetwork.LocalPlayer);
            Tool.RpcUploadInfo(spawnPlayer.selfCharacterController.photonView, "RpcCharacterChange", "SelfPlayer", PhotonNetwork.LocalPlayer);
            return;
        }
        // The gate sits at the map centre, the midpoint of the two corner markers.
        x = (startBoundary.transform.position.x + endBoundary.transform.position.x) / 2;
        y = (startBoundary.transform.position.y + endBoundary.transform.position.y) / 2;
        PlayerController spawnGateController = PhotonNetwork.Instantiate("PlayerGate", Vector3.zero, Quaternion.identity).GetComponent<PlayerController>();
        GatekeeperController spawnGatekeeper = spawnGateController.GetComponentInChildren<GatekeeperController>();
        spawnGatekeeper.transform.position = new Vector3(x, y, 0);
        Tool.RpcUploadInfo(spawnGateController.photonView, "RpcPlayerChange", "SelfPlayer", PhotonNetwork.LocalPlayer);
        Tool.RpcUploadInfo(spawnGateController.selfCharacterController.photonView, "RpcCharacterChange", "SelfPlayer", PhotonNetwork.LocalPlayer);
        
        // Three extra planets are scattered around the gate. insideUnitCircle times a random
        // radius up to cameraRange keeps each one within that range.
        for (int i = 0; i < 3; i++)
        {
            Vector2 circle= Random.insideUnitCircle * Random.Range(0, spawnGatekeeper.cameraRange);
            Vector3 spawnVector = new Vector3(x + circle.x, y + circle.y, 0);
            PhotonNetwork.Instantiate("Planet", spawnVector, Quaternion.identity);
        }        

    }
    public void SpawnGate()
    {
        if (!PhotonNetwork.IsMasterClient||GatekeeperController.instance!=null)
        {
            return;
        }
        float x, y;
        x = (startBoundary.transform.position.x + endBoundary.transform.position.x) / 2;
        y = (startBoundary.transform.position.y + endBoundary.transform.position.y) / 2;
        PlayerController spawnGateController = PhotonNetwork.Instantiate("PlayerGate", Vector3.zero, Quaternion.identity).GetComponent<PlayerController>();
        GatekeeperController spawnGatekeeper = spawnGateController.GetComponentInChildren<GatekeeperController>();
        spawnGatekeeper.transform.position = new Vector3(x, y, 0);
        // The AI label appends the current aiAmount; for example, it is "AIplayer:0" while the
        // counter is still at its reset value.
        Tool.RpcUploadInfo(spawnGateController.photonView, "RpcPlayerChange", "SelfPlayer", "AIplayer:"+PlayerController.aiAmount.ToString());
        Tool.RpcUploadInfo(spawnGateController.selfCharacterController.photonView, "RpcCharacterChange", "SelfPlayer", "AIplayer:" + PlayerController.aiAmount.ToString());

    }


}
