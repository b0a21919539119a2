/*
 * Handles the start screen. Login and register read and write the MySQL user table, storing or
 * comparing a hashed password. A successful login, or either test button, connects to Photon. When
 * the master-server connection is made, OnConnectedToMaster loads the lobby, or for the test
 * buttons joins a shared test room and then loads the game scene.
 */
using MySql.Data.MySqlClient;
using Photon.Pun;
using Photon.Realtime;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class StartSceneManager : Photon.Pun.MonoBehaviourPunCallbacks
{
    public TMP_InputField playerAccountInputField, playerPasswordInputField;
    public TextMeshProUGUI  actionTipsText;
    /// <summary>
    /// Set by the test buttons; it routes OnConnectedToMaster to the test room instead of the
    /// lobby.
    /// </summary>
    public bool testSwitch = false;
    public MySqlConnection mysql;
    /// <summary>
    /// Runs after ConnectUsingSettings succeeds, so the scene change waits for the connection.
    /// </summary>
    public override void OnConnectedToMaster()
    {
        if (!testSwitch)
        {
            SceneManager.LoadScene("LobbyScene");
        }
        else
        {
            StartCoroutine(CreateTestRoomAndLoadToGameScene());
        }
    }
    public void OnClickLogin()
    {
        MySqlConnection mysql = Tool.CreateMysqlConnection();
        mysql.Open();
        // The password column holds the Tool.HashPassword value, so login must rehash with the
        // same account text used at registration for the row to match.
        MySqlCommand cmd = new MySqlCommand("select*from user where account=@account and password=@password", mysql);
        cmd.Parameters.AddWithValue("account", playerAccountInputField.text);
        cmd.Parameters.AddWithValue("password", Tool.HashPassword(playerAccountInputField.text, playerPasswordInputField.text));
        var result = cmd.ExecuteReader();

        // Any matching row counts as success; with no row nothing is shown and the connection is
        // simply closed.
        if (result.Read())
        {
            // sucess to login
            PhotonNetwork.LocalPlayer.NickName = playerAccountInputField.text;
            PhotonNetwork.ConnectUsingSettings();
        }
        mysql.Close();
    }
    public void OnClickRegister()
    {
        MySqlConnection mysql = Tool.CreateMysqlConnection();
        mysql.Open();
        // A new account starts with all five recent scores at zero.
        MySqlCommand cmd = new MySqlCommand("insert into user set account=@account, password=@password, recentScore1=0,recentScore2=0,recentScore3=0,recentScore4=0,recentScore5=0", mysql);
        cmd.Parameters.AddWithValue("account", playerAccountInputField.text);
        cmd.Parameters.AddWithValue("password", Tool.HashPassword(playerAccountInputField.text, playerPasswordInputField.text));
        cmd.ExecuteNonQuery();
        // The tip is set only after the insert has returned.
        actionTipsText.text = "sucess to create account:" + playerAccountInputField.text;

        mysql.Close();
    }

    public void OnClickJoinTestAsMothership()
    {
        testSwitch = true;
        // The two test buttons differ only in the fixed nickname they assign.
        PhotonNetwork.LocalPlayer.NickName = "a";
        PhotonNetwork.ConnectUsingSettings();
        PhotonNetwork.AutomaticallySyncScene = true;
    }
    
    public void OnClickJoinTestAsGatekeeper()
    {
        testSwitch = true;
        PhotonNetwork.LocalPlayer.NickName = "b";
        PhotonNetwork.ConnectUsingSettings();
        PhotonNetwork.AutomaticallySyncScene = true;
    }

    IEnumerator CreateTestRoomAndLoadToGameScene()
    {
        // Both test clients use the room name "Test", so the second one joins the room the first
        // created.
        PhotonNetwork.JoinOrCreateRoom("Test", new RoomOptions(),null,null);
        // A fixed three-second wait stands in for a join callback, and then each client loads
        // GameScene locally.
        yield return new WaitForSeconds(3);
        SceneManager.LoadScene("GameScene");
    }
}
