/*
 * A gate character that registers itself as the static instance on Awake. On its owning client it
 * moves its camera instead of its body, clamped to cameraRange around the gate. While closed, a
 * Character inside its trigger adds 10 hp at most once per repairGateInterval, and reaching hpMax
 * opens the gate. While open, it records the owners of characters in its warning range. Opening
 * starts an 11-second countdown broadcast through the owner's notice RPC, after which the recorded
 * owners are announced as winners.
 */
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GatekeeperController : CharacterController
{
    public static GatekeeperController instance;
    public float cameraRange;

    public List<object> closePlayerList = new List<object>();
    private void Awake()
    {
        // Awake runs before Start, so GameSceneManager can see the instance as soon as a gate
        // object exists on this client.
        instance = this;
    }
    // Start is called before the first frame update
    protected override void Start()
    {
        

        // Unlike the base Start, this does not reset hp to hpMax or set the name text; it only
        // takes the colour from the owner.
        selfPlayerController = PlayerController.playerPair[selfPlayer];

        transform.parent = selfPlayerController.transform;
        nameText.color = selfPlayerController.powerColor;


        if (!photonView.IsMine)
        { return; }
        // Only the owner's camera is sized, with cameraRange as its orthographic half-height.
        characterCamera.orthographicSize = cameraRange;

    }

    

    // Update is called once per frame
    protected override void Update()
    {
        base.Update();
        if(!photonView.IsMine|| selfPlayerController == null)
        {
            return;
        }
        ExecuteAction();
    }
    public void ExecuteAction()
    {

        Vector3 moveVector = selfPlayerController.inputVector * speed * Time.deltaTime;

        // The gate position is taken at the camera's own depth, so the clamp below compares only x
        // and y.
        Vector3 selfPosition = new Vector3(transform.position.x, transform.position.y, characterCamera.transform.position.z);//calculate self position

        Vector3 target = characterCamera.transform.position + moveVector;// calculate target position

        // The camera's offset from the gate is clamped to cameraRange; for example, with range 5
        // and a target 8 units right of the gate, the camera stops 5 units right.
        characterCamera.transform.position = selfPosition + Vector3.ClampMagnitude((target - selfPosition), cameraRange);//limit move range



    }
    public override void OnWarningRangeTriggerStay(Collider2D collision)
    {

        if (!photonView.IsMine)
            return;
        // Entries are owners, not characters, so an owner with several characters appears once.
        // Owners are recorded only after the gate opens.
        if (collision.tag == "Character" && characterAnimator.GetBool("Is_open"))
        {
            CharacterController characterController = collision.GetComponent<CharacterController>();
            if (!closePlayerList.Contains(characterController.selfPlayer))
            {
                closePlayerList.Add(characterController.selfPlayer);
            }

        }
    }
    public float repairGateInterval;
    private float nextRepairGateTime;
    public override void OnTriggerStay2D(Collider2D collision)
    {
        if (!photonView.IsMine)
            return;
        
        // hp can exceed hpMax; for example, with hpMax 100, an hp of 95 becomes 105, which still
        // opens the gate.
        if (collision.tag == "Character" && !characterAnimator.GetBool("Is_open") && Time.time >= nextRepairGateTime)
        {
            hp += 10;
            nextRepairGateTime = Time.time + repairGateInterval;
            UpdateGateAttribute();
        }

    }
    public void UpdateGateAttribute()
    {
        if (!photonView.IsMine)
            return;
        // The Is_open check prevents a second countdown once the gate has opened.
        if (!characterAnimator.GetBool("Is_open") && hp >= hpMax)
        {
            characterAnimator.SetBool("Is_open", true);
            StartCoroutine(GameCloseCountDown());
        }
    }
    IEnumerator GameCloseCountDown()
    {
        // The loop counts from 10 down to 0 inclusive, so 11 notices go out one second apart
        // before the winners appear.
        for (int i = 10; i >= 0; i--)
        {
            selfPlayerController.photonView.RPC("RpcUpdateNoticeText", RpcTarget.All, "宇宙橋將於"+i.ToString()+"秒後關閉");
            
            yield return new WaitForSeconds(1);
        }
        string winnerName = "獲勝者:\n";
        foreach(object playerObject in closePlayerList)
        {
            // Humans are listed by nickname and AI owners by their string label, each on its own
            // line.
            winnerName += (playerObject is Player ? "玩家:" + ((Player)playerObject).NickName + "\n" : "電腦:" + playerObject + "\n");
        }
        selfPlayerController.photonView.RPC("RpcUpdateNoticeText", RpcTarget.All, winnerName);

        



    }
}
