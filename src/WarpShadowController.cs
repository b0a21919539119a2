/*
 * A networked afterimage left by a warp jump. On Start it looks up its player's controller,
 * parents itself under it and copies the character's hp. The owning client destroys it across the
 * network after existTime. Its RPC handler applies Hp, which is also pushed to the real character,
 * along with the owning player and the sprite name.
 */
using System.Collections;
using UnityEngine;

public class WarpShadowController : CharacterController
{

    public float existTime = 0;
    public float timer = 0;
    protected override void Start()
    {
        // Requires selfPlayer to be set already, through the SelfPlayer RPC, and present in
        // playerPair.
        selfPlayerController = PlayerController.playerPair[selfPlayer];
        transform.parent = selfPlayerController.transform;
        hp = selfPlayerController.selfCharacterController.hp;
    }

    // Update is called once per frame
    protected override void Update()
    {

     
        if (photonView.IsMine)
        {
            timer += Time.deltaTime;
            // With existTime left at 0, the owner destroys the shadow on its first Update.
            if (timer >= existTime)
            {
                Photon.Pun.PhotonNetwork.Destroy(gameObject);
            }
        }
    }

    [Photon.Pun.PunRPC]
    public override void RpcCharacterChange(ExitGames.Client.Photon.Hashtable changedProps)
    {
        
        if (changedProps.ContainsKey("Hp")){
            // The unboxing cast succeeds only if the sender stored a float.
            hp = (float)changedProps["Hp"];
            selfPlayerController.selfCharacterController.hp = hp;

        }
        selfPlayer = changedProps.ContainsKey("SelfPlayer") ? (Photon.Realtime.Player)changedProps["SelfPlayer"] : selfPlayer;
        if (changedProps.ContainsKey("SpriteName"))
        {
            // The sprite is loaded by name from the Resources "Image" folder.
            GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Image/" + (string)changedProps["SpriteName"]);
        }

    }
}
