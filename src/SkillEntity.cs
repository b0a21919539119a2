/*
 * At Start, finds its controller in playerPair by selfPlayer and parents itself under that
 * character's aim object. selfPlayer can arrive through RpcSkillEntityChange, and it must be set
 * before Start or the lookup throws.
 */
using Photon.Pun;
using System.Collections;
using UnityEngine;

public class SkillEntity : MonoBehaviourPunCallbacks
{
	public PlayerController selfPlayerController;
	public object selfPlayer;

	public virtual void Start()
	{
		selfPlayerController = PlayerController.playerPair[selfPlayer];
		transform.parent = PlayerController.playerPair[selfPlayer].selfCharacterController.attackDirectionObject.transform;
	}

	private void Update()
	{

	}

	[PunRPC]
	public void RpcSkillEntityChange(ExitGames.Client.Photon.Hashtable changedProps)
	{
		selfPlayer = changedProps.ContainsKey("SelfPlayer") ? changedProps["SelfPlayer"] : selfPlayer;
	}
}
