/*
 * Static helpers shared by the game scripts. They cover picking the nearer of two objects,
 * broadcasting one keyed value through a PhotonView RPC, opening MySQL connections, hashing
 * passwords and testing whether two UI rectangles overlap on screen.
 */
using System.Collections;
using UnityEngine;
using Photon.Pun;
using ExitGames.Client.Photon;
using MySql.Data.MySqlClient;

public class Tool 
{
    public static GameObject ClosestObject(GameObject selfObject, GameObject objectA, GameObject objectB)
    {
        // The comparison is strict, so on equal distances objectB is returned.
        if((objectA.transform.position - selfObject.transform.position).magnitude < (objectB.transform.position - selfObject.transform.position).magnitude)
        {
            return objectA;
        }
        else
        {
            return objectB;
        }
    }

    public static void RpcUploadInfo(PhotonView targetPhotonView, string targetRpcMethod, string targetKey, object value)
    {
        // Receivers get a Hashtable with a single key and test it with ContainsKey, so one RPC
        // method can serve many properties.
        ExitGames.Client.Photon.Hashtable changedProps = new ExitGames.Client.Photon.Hashtable();
        changedProps[targetKey] = value;
        // RpcTarget.All includes the sending client, so the local copy is updated by the same RPC
        // handler.
        targetPhotonView.RPC(targetRpcMethod, RpcTarget.All, changedProps);
    }
    public static MySqlConnection CreateMysqlConnection()
    {
        // Each call returns a new unopened connection that the caller must open and close.
        return new MySqlConnection("server=127.0.0.1;port=3306;database=user;user=root;password=password;allowuservariables=true");
    }
    /// <summary>
    /// The result is deterministic for the same account and password, which is what lets login
    /// recompute and compare it; 32 bytes encode to 44 Base64 characters.
    /// </summary>
    public static string HashPassword(string account, string password)
    {
        //PBKDF2 salted with the account, so that no password is kept in plain text
        return System.Convert.ToBase64String(System.Security.Cryptography.Rfc2898DeriveBytes.Pbkdf2(
            password, System.Text.Encoding.UTF8.GetBytes("user:" + account), 600000, System.Security.Cryptography.HashAlgorithmName.SHA256, 32));
    }
    public static bool IsRectTransformOverlap(GameObject objectA, GameObject objectB)
    {
        
        RectTransform rectA = objectA.GetComponent<RectTransform>();
        var Corners = new Vector3[4];
        rectA.GetWorldCorners(Corners);
        // Corners 0 and 2 are the bottom-left and top-right. A null camera gives
        // screen-space-overlay coordinates, and any rotation is reduced to the axis-aligned box
        // spanned by these two corners.
        var minpos = RectTransformUtility.WorldToScreenPoint(null, Corners[0]);
        var maxpos = RectTransformUtility.WorldToScreenPoint(null, Corners[2]);
        Rect WorldRectA = new Rect(minpos, maxpos - minpos);
        RectTransform rectB = objectB.GetComponent<RectTransform>();
        Corners = new Vector3[4];
        rectB.GetWorldCorners(Corners);
        minpos = RectTransformUtility.WorldToScreenPoint(null, Corners[0]);
        maxpos = RectTransformUtility.WorldToScreenPoint(null, Corners[2]);
        Rect WorldRectB = new Rect(minpos, maxpos - minpos);
        // Rect.Overlaps uses strict comparisons, so rectangles that only touch at an edge do not
        // count.
        return WorldRectA.Overlaps(WorldRectB);
    }
}
