/*
 * Holds a planet's resources, ownership and defence and keeps them in step across clients. The
 * owning client rolls its resources at start, derives ownership from per-owner power, mines metal
 * for the owner, applies breakdown damage and fires defensive bullets. Other clients receive state
 * through OnPhotonSerializeView and RpcPlanetPropertiesChange. The owner is either a Photon Player
 * or the string "Local", and any non-"Local" owner is looked up in PlayerController.playerPair.
 * Characters entering the planet's collider are added to a candidate list, and the warning-range
 * callbacks pick one of them as the single defend target.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using Photon.Pun;
using Photon.Realtime;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class PlanetController : MonoBehaviourPunCallbacks, IPunObservable
{
    /// <summary>
    /// These per-owner maps are keyed by Player or "Local". Sync and RPC replace them whole rather
    /// than merging into them.
    /// </summary>
    public Dictionary<object, float> ownerPowerNumber = new Dictionary<object, float>();
    public Dictionary<object, float> ownerLeftArmy = new Dictionary<object, float>();
    /// <summary>
    /// Hit points each owner removes per Breakdowning call.
    /// </summary>
    public Dictionary<object, int> ownerBreakdownSpeed = new Dictionary<object, int>();
    public List<PlanetBuildingTemplate> planetBuildingList = new List<PlanetBuildingTemplate>();
    public List<CharacterController> defendTargetCharacterList = new List<CharacterController>();

    public int planetID;
    public int hp;
    public int hpMax;
    public int size;
    public int metalCount;
    public int gasCount;
    public int nuclearCount;
    public int miningSpeed;
    public float defendRatio;
    public float defendArmy;
    /// <summary>
    /// Code tests for no player owner with Equals("Local").
    /// </summary>
    public object ownerPlayer = "Local";//Player or string
    public PlayerController selfPlayerController;
    public TextMeshPro controllerNameText;

    public float defendAttackCooldownTimer;

    public Animator planetAnimator;
    public GameObject attackDirectionObject;

    public GameObject hpBar;
    
    /// <summary>
    /// The character object DefendAttack shoots at; null means there is nothing to defend against.
    /// </summary>
    public GameObject defendTarget;

    public void Start()
    {
        InitPlanet();
        // Points the planet's canvas at the main camera, which a world-space canvas uses for
        // rendering and clicks.
        GetComponentInChildren<Canvas>().worldCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
    }

    // Update is called once per frame
    public void Update()
    {
        
    }

    public virtual void InitPlanet()
    {
        // Every client parents the planet under the scene manager object, not just the owner.
        gameObject.transform.parent = GameObject.Find("GameSceneManager").transform;
        if (photonView.IsMine)
        {
            // Only the owner rolls these values. For example, size 200 gives 100 to 600 metal and
            // 20 to 100 gas after truncation, and nuclear is 0 to 9. hp starts at whatever hpMax
            // holds.
            size = UnityEngine.Random.Range(10, 1000);
            metalCount = (int)(size * UnityEngine.Random.Range(0.5f, 3f));
            gasCount = (int)(size * UnityEngine.Random.Range(0.1f, 0.5f));
            nuclearCount = UnityEngine.Random.Range(0, 10);
            hp = hpMax;
        }
    }

    public virtual void UpdatePlanetAttribute()
    {
        if (photonView.IsMine)
        {
            planetAnimator.SetBool("DestroyMode", hp <= 0);
            planetAnimator.SetBool("WarningMode", defendArmy > 0);

            object nextOwner = "Local";
            float nextOwnerPower = 0;
            float allPlayerPower = 0;

            // Sums all power and finds the largest entry. Because the test is >=, a later tie
            // replaces an earlier one, so the dictionary's order decides ties.
            foreach (KeyValuePair<object, float> i in ownerPowerNumber)
            {
                allPlayerPower += i.Value;
                if (i.Value >= nextOwnerPower)
                {
                    nextOwner = i.Key;
                    nextOwnerPower = i.Value;
                }
            }

            // The leader needs at least half of all power. For example, A 6, B 3, Local 1 gives a
            // total of 10, and 6 ≥ 5, so A owns the planet. With A 4, B 3, Local 3, 4 < 5, so the
            // owner falls back to "Local".
            object theOwnerPlayer = nextOwnerPower >= allPlayerPower / 2 ? nextOwner : "Local";

            if (ownerPlayer != theOwnerPlayer)
                ownerPlayer = theOwnerPlayer;
        }

        // This part runs on every client: it resolves the owner's PlayerController and updates the
        // name label when the owner changes.
        if (!ownerPlayer.Equals("Local"))
        {
            if (selfPlayerController != PlayerController.playerPair[ownerPlayer])
            {
                selfPlayerController = PlayerController.playerPair[ownerPlayer];
                controllerNameText.text = (ownerPlayer is Player ? ((Player)ownerPlayer).NickName : ownerPlayer.ToString());
            }
        }
        else
        {
            if (selfPlayerController != null)
                selfPlayerController = null;
        }
      
        // The bar width is hp over hpMax, e.g. 30 of 120 gives 0.25. The float cast avoids integer
        // division, which would give 0.
        hpBar.transform.localScale = new Vector3((float)hp / hpMax, 1, 1);

        // The local player's panel is refreshed only while it is showing this planet.
        if (PlayerController.playerPair[PhotonNetwork.LocalPlayer].targetPlanet == this)
        {
            PlayerController.playerPair[PhotonNetwork.LocalPlayer].RefreshData();
        }
    }

    public virtual void BreakdownFromPlayer(PlayerController actionPlayer)
    {

    }

    public virtual void CoexistFromPlayer(PlayerController actionPlayer)
    {
        
    }

    public void ProduceResource()
    {
        if (!photonView.IsMine)
            return;

        if (!ownerPlayer.Equals("Local") && metalCount > 0)
        {
            // Mines at most miningSpeed per call; with 7 metal left and speed 10, it moves 7 and
            // the planet reaches 0. Only Player owners get an RPC, so other keys are updated
            // locally only.
            int exchangeCount = metalCount >= miningSpeed ? miningSpeed : metalCount;
            metalCount -= exchangeCount;
            PlayerController.playerPair[ownerPlayer].metalCount += exchangeCount;

            if (ownerPlayer is Player)
            {
                Tool.RpcUploadInfo(PlayerController.playerPair[ownerPlayer].photonView, "RpcPlayerChange",
                                                                                           "metalCount",
                                                                                           PlayerController.playerPair[ownerPlayer].metalCount);
            }
        }
    }

    public void Breakdowning()
    {
        if (!photonView.IsMine)
            return;

        // Each entry lowers hp by its speed and sends that owner an RPC with metalCount raised by
        // the same amount; this method does not change the local metalCount field.
        foreach (KeyValuePair<object, int> i in ownerBreakdownSpeed)
        {
            hp -= i.Value;
            Tool.RpcUploadInfo(PlayerController.playerPair[i.Key].photonView, "RpcPlayerChange",
                                                                           "metalCount",
                                                                           PlayerController.playerPair[i.Key].metalCount + i.Value);
        }
    }

    public void Coexisting()
    {
        if (!photonView.IsMine)
            return;

        // Each call adds 50 to the animator's CoexistProgress value.
        planetAnimator.SetFloat("CoexistProgress", planetAnimator.GetFloat("CoexistProgress") + 50);
    }

    public void PlanetDestroy()
    {
        if (!photonView.IsMine)
            return;

        PhotonNetwork.Destroy(gameObject);
    }

    public void DefendAttack()
    {
        if (!photonView.IsMine)
            return;

        // Spawns the bullet one unit from the centre toward the target and aims it along the same
        // unit vector. For example, a target 3 units to the right gives a spawn point at +1 on x.
        if (defendTarget != null)
        {
            Vector3 directionVector =  (defendTarget.transform.position - transform.position);
            Vector3 attackDirectionPosition = transform.position + directionVector.normalized;

            GameObject bullet_clone = PhotonNetwork.Instantiate("Bullet", attackDirectionPosition, Quaternion.identity);
            BulletController bulletController = bullet_clone.GetComponent<BulletController>();
            bulletController.attackVector = Vector3.Normalize(directionVector);
            if (ownerPlayer != null)
                bulletController.selfPlayer = ownerPlayer;
        }
    }

    public void OnTriggerEnter2D(Collider2D collision)
    {
        //防禦系統
        if (!photonView.IsMine)
            return;

        if (collision.tag == "Character")
        {
            // A character is added only once, and only if its owner object differs from this
            // planet's owner.
            if (!defendTargetCharacterList.Contains(collision.GetComponent<CharacterController>()))
            {
                if (collision.GetComponent<CharacterController>().selfPlayer != ownerPlayer)
                    defendTargetCharacterList.Add(collision.GetComponent<CharacterController>());
            }
        }
    }

    public void OnWarningRangeTriggerStay(Collider2D collision)
    {
        //防禦系統
        if (!photonView.IsMine)
            return;

        if (collision.tag == "Character")
        {
            // The first listed hostile in range becomes the defend target. A listed character that
            // now shares the owner is removed, and the defend target is cleared, whichever
            // character it was.
            if (defendTargetCharacterList.Contains(collision.GetComponent<CharacterController>()))
            {
                if (collision.GetComponent<CharacterController>().selfPlayer != ownerPlayer)
                {
                    if (defendTarget == null)
                    {
                        planetAnimator.SetBool("DefendMode", true);
                        defendTarget = collision.gameObject;
                    }
                }
                else
                {
                    defendTargetCharacterList.Remove(collision.GetComponent<CharacterController>());
                    planetAnimator.SetBool("DefendMode", false);
                    defendTarget = null;
                }
            }
        }
    }

    public void OnWarningRangeTriggerExit(Collider2D collision)
    {
        //防禦系統
        if (!photonView.IsMine)
            return;

        if (collision.tag == "Character")
        {
            // Leaving the range removes the character from the list, but defence stops only if
            // that character was the current target.
            if (defendTargetCharacterList.Contains(collision.GetComponent<CharacterController>()))
            {
                defendTargetCharacterList.Remove(collision.GetComponent<CharacterController>());
                if (defendTarget == collision.gameObject)
                {
                    planetAnimator.SetBool("DefendMode", false);
                    defendTarget = null;
                }
            }
        }
    }
    public void OnMouseDown()
    {
        // Clicks over UI are ignored. The planet becomes the target only if the local player's
        // planetControllerList holds it, but panel 1 opens either way.
        if (!UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
        {
            if (PlayerController.playerPair[PhotonNetwork.LocalPlayer].planetControllerList.Contains(this))
                PlayerController.playerPair[PhotonNetwork.LocalPlayer].targetPlanet = this;
            PlayerController.playerPair[PhotonNetwork.LocalPlayer].OnClickPanelButton(1);
        }
    }

    [PunRPC]
    public void RpcPlanetPropertiesChange(Hashtable changedProps)
    {
        // Each key present replaces its whole field; keys that are absent leave the current values
        // untouched.
        ownerPowerNumber = changedProps.ContainsKey("ownerPowerNumber") ? (Dictionary<object, float>)changedProps["ownerPowerNumber"] : ownerPowerNumber;
        ownerLeftArmy = changedProps.ContainsKey("ownerLeftArmy") ? (Dictionary<object, float>)changedProps["ownerLeftArmy"] : ownerLeftArmy;
        ownerBreakdownSpeed = changedProps.ContainsKey("ownerBreakdownSpeed") ? (Dictionary<object, int>)changedProps["ownerBreakdownSpeed"] : ownerBreakdownSpeed;

        if (changedProps.ContainsKey("ownerPlayer"))
        {
            ownerPlayer = changedProps["ownerPlayer"];
            // A new owner also resets selfPlayerController, to null when the owner is "Local".
            selfPlayerController = !ownerPlayer.Equals("Local") ? PlayerController.playerPair[ownerPlayer] : null;
        }

        if (PlayerController.playerPair[PhotonNetwork.LocalPlayer].targetPlanet == this)
        {
            PlayerController.playerPair[PhotonNetwork.LocalPlayer].RefreshData();
        }
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // Reads must follow the same order and types as the writes, so a new field has to be added
        // at the same position in both branches.
        if (stream.IsWriting)
        {
            stream.SendNext(planetID);
            stream.SendNext(ownerPlayer);
            stream.SendNext(defendArmy);
            stream.SendNext(ownerLeftArmy);
            stream.SendNext(defendRatio);
            stream.SendNext(ownerPowerNumber);
            stream.SendNext(hp);
            stream.SendNext(hpMax);
            stream.SendNext(ownerBreakdownSpeed);
        }
        else
        {
            planetID = (int)stream.ReceiveNext();
            ownerPlayer = stream.ReceiveNext();
            defendArmy = (float)stream.ReceiveNext();
            ownerLeftArmy = (Dictionary<object, float>)stream.ReceiveNext();
            defendRatio = (float)stream.ReceiveNext();
            ownerPowerNumber = (Dictionary<object, float>)stream.ReceiveNext();
            hp = (int)stream.ReceiveNext();
            hpMax = (int)stream.ReceiveNext();
            ownerBreakdownSpeed = (Dictionary<object, int>)stream.ReceiveNext();
        }
    }
}
