/*
 * Helpers for turning data into bytes and Photon hashtables. Objects round-trip through byte
 * arrays with BinaryFormatter, a flat key/value array becomes a Photon Hashtable, and a string
 * extension finds a room player by nickname.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Photon.Pun;
using UnityEngine;

public  static class Serializable
{
    //Convert an object to a byte array  
    public static byte[] ObjectToByteArray(object obj)
    {
        BinaryFormatter bf = new BinaryFormatter();
        using (var ms = new MemoryStream())
        {
            bf.Serialize(ms, obj);
            return ms.ToArray();
        }
    }

    // Convert a byte array to an Object  
    public static object ByteArrayToObject(byte[] arrBytes)
    {
        using (var memStream = new MemoryStream())
        {
            var binForm = new BinaryFormatter();
            memStream.Write(arrBytes, 0, arrBytes.Length);
            // Rewinds after writing so that Deserialize reads from the first byte.
            memStream.Seek(0, SeekOrigin.Begin);
            return binForm.Deserialize(memStream);
        }
    }


    public static ExitGames.Client.Photon.Hashtable WrapToHash(object[] key_value_array)
    {
        ExitGames.Client.Photon.Hashtable hashtable = new ExitGames.Client.Photon.Hashtable();
        // Even indices are keys and the next element is the value. For example, {"a", 1, "b", 2}
        // gives two entries. An odd length throws on the last i + 1, and a repeated key makes Add
        // throw.
        for (int i = 0; i < key_value_array.Length; i+=2)
        {
            hashtable.Add(key_value_array[i], key_value_array[i+1]);
        }
        return hashtable;
    }

    public static Photon.Realtime.Player GetPlayerByName(this string _nickName)
    {
        foreach (Photon.Realtime.Player player in PhotonNetwork.PlayerList)
        {
            // Both names are trimmed, so surrounding spaces are ignored. The first match is
            // returned, or null if none matches.
            if (player.NickName.Trim() == _nickName.Trim())
            {
                return player;
            }
        }
        return null;
    }

}
