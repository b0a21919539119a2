/*
 * Lobby screen. It requires an existing Photon connection, joins the lobby, creates or joins rooms
 * by name, and loads the room scene once a room is joined. Each room list update rebuilds the room
 * buttons from the cached RoomInfo entries. It then reads the local user's summed recent score
 * from a MySQL table, keyed by the Photon nickname.
 */
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using MySql.Data.MySqlClient;
using System.Data;

public class LobbySceneManager : MonoBehaviourPunCallbacks
{
    public InputField inputRoomName;
    public GameObject roomListTop;
    public GameObject roomButton;
    public float roomButtonDistance;

    public List<RoomInfo> roomList;


    public TextMeshProUGUI score;

    void Start()
    {
        // Lobby calls need a live connection, so without one the start scene loads instead.
        if (!PhotonNetwork.IsConnected)
        {
            SceneManager.LoadScene("StartScene");
            return;
        }
        PhotonNetwork.JoinLobby();
    }
    public void OnClickCreateRoom()
    {
        PhotonNetwork.CreateRoom(inputRoomName.text);
    }
    public void OnClickJoinRoom(string roomName)
    {
        PhotonNetwork.JoinRoom(roomName);
    }
    public void OnClickRefresh()
    {
        // This reconnects and at once rebuilds from the list already cached, before any new list
        // arrives.
        PhotonNetwork.ConnectUsingSettings();
        UpdateLobbyInfo();
    }
    
    public void UpdateLobbyInfo()
    {
        // Old buttons are found by the room tag and destroyed before rebuilding, so no stale rooms
        // remain.
        GameObject[] previousRoomObjectList = GameObject.FindGameObjectsWithTag("room");
        foreach (GameObject roomObject in previousRoomObjectList)
        {
            Destroy(roomObject);
        }
        for (int i = 0; i < roomList.Count; i++)
        {
            // Empty rooms are skipped but keep their index in the layout; for example, with room 1
            // empty, room 2 sits two spacings below the top.
            if (roomList[i].PlayerCount > 0)
            {

                GameObject roomObject = Instantiate(roomButton, roomListTop.transform);
                roomObject.transform.localPosition += new Vector3(0, -i * roomButtonDistance, 0);
                roomObject.name = roomList[i].Name;
                roomObject.transform.GetChild(0).GetComponent<TMP_Text>().text = roomObject.name;
                // roomObject is declared inside the loop, so each lambda captures its own button
                // and joins that room by name.
                roomObject.GetComponent<Button>().onClick.AddListener(() => OnClickJoinRoom(roomObject.name));
                


            }
        }
        MySqlConnection connection = Tool.CreateMysqlConnection();
        connection.Open();
        // A parameterised query sums the five recent score columns for the matching account.
        MySqlCommand command = new MySqlCommand("select sum(recentScore1+recentScore2+recentScore3+recentScore4+recentScore5) as recentScore from user where account=@account", connection);
        command.Parameters.AddWithValue("account", PhotonNetwork.LocalPlayer.NickName);
        MySqlDataReader reader = command.ExecuteReader();
        if (reader.Read())
        {
            score.text = "Score:" + reader.GetInt32("recentScore");

        }
        connection.Close();
    }



    public override void OnConnectedToMaster()
    {
        PhotonNetwork.JoinLobby();

    }
    public override void OnJoinedLobby()
    {


    }
    public override void OnJoinedRoom()
    {
        SceneManager.LoadScene("RoomScene");

    }
    /// <summary>
    /// Photon passes the updated room entries. The cached list is replaced with them and the
    /// buttons are rebuilt.
    /// </summary>
    public override void OnRoomListUpdate(List<RoomInfo> roomList)
    {
        this.roomList = roomList;
        UpdateLobbyInfo();

    }
}
