/*
 * Moves a networked projectile and damages the characters it hits. InitBullet tints the bullet
 * when its owner is the local player. Then, only on the owning client, it pushes the bullet by
 * attackVector times speed and starts a coroutine that network-destroys it after existTime
 * seconds. Collision and trigger contacts with a Character-tagged object of another owner send
 * that target an Hp change to one below its current hp. The owner is streamed to other clients
 * through OnPhotonSerializeView.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;
using ExitGames.Client.Photon;
using Photon.Realtime;

public class BulletController : MonoBehaviourPunCallbacks
{
    public float existTime;
    public float timer;

    public float speed;
    public Vector3 attackVector;
    public object selfPlayer;
    
    
    void Start()
    {
        InitBullet();
    }

    void Update()
    {

    }

    public void InitBullet()
    {
        // This runs on every client before the ownership check, so each client colours the bullets
        // fired by its own player.
        if(selfPlayer == PhotonNetwork.LocalPlayer)
        {
            GetComponent<SpriteRenderer>().color = new Vector4(255, 0, 0, 255);
        }
        if (!photonView.IsMine)
        { return; }
        // The force scales with both factors; for example, attackVector (0,1) and speed 300 push
        // with 300 units straight up.
        transform.GetComponent<Rigidbody2D>().AddForce(attackVector*speed);
        StartCoroutine(Survive(existTime));
        

    }


    IEnumerator Survive(float time)
    {
        yield return new WaitForSeconds(time);
        // PhotonNetwork.Destroy removes the bullet on all clients. Only the owner reaches this
        // line, because the coroutine starts after the IsMine check.
        PhotonNetwork.Destroy(this.gameObject);
        
    }


    /// <summary>
    /// Damage is handled on both collision and trigger contact, so hits count whether or not the
    /// collider is a trigger. Targets with the same owner are ignored.
    /// </summary>
    public void OnCollisionEnter2D(Collision2D collision)
    {
        if (!photonView.IsMine)
        { return; }
        if(collision.gameObject.tag == "Character" && collision.gameObject.GetComponent<CharacterController>().selfPlayer != selfPlayer)
        {
            Tool.RpcUploadInfo(collision.gameObject.GetComponent<CharacterController>().photonView, "RpcCharacterChange", "Hp", collision.gameObject.GetComponent<CharacterController>().hp-1);

        }
    }

    public void OnTriggerEnter2D(Collider2D collision)
    {
        if (!photonView.IsMine)
        { return; }
        if (collision.gameObject.tag == "Character" && collision.gameObject.GetComponent<CharacterController>().selfPlayer != selfPlayer)
        {
            Tool.RpcUploadInfo(collision.gameObject.GetComponent<CharacterController>().photonView, "RpcCharacterChange", "Hp", collision.gameObject.GetComponent<CharacterController>().hp-1);

        }
    }

    public virtual void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        
        if (stream.IsWriting)
        {
            stream.SendNext(selfPlayer);
        }
        else
        {
            // The reader casts to Player, so this stream expects a Photon Player owner from the
            // writing side.
            selfPlayer = (Player)stream.ReceiveNext();
            
        }
    }
}
