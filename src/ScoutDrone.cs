/*
 * On release with 20 or more metal, charges 20 and spawns a networked drone within 2 units of the
 * character on each axis. It then sends the drone an RpcCharacterChange through
 * Tool.RpcUploadInfo, carrying this player's selfPlayer under the key SelfPlayer.
 */
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class ScoutDrone : SkillTemplate
{
	public override void OnPointerUpSkill()
	{
		base.OnPointerUpSkill();

		if (selfPlayerController.metalCount >= 20)//可以扣
		{
			selfPlayerController.metalCount -= 20;
			Vector3 randomSpace = new Vector3(Random.Range(-2f, 2f), Random.Range(-2f, 2f), 0f);
			Tool.RpcUploadInfo(
				PhotonNetwork.Instantiate(
							"ScoutDrone", selfPlayerController.selfCharacterObject.transform.position + randomSpace, Quaternion.identity)
						   .GetComponent<ScoutDroneController>().photonView, "RpcCharacterChange","SelfPlayer", selfPlayerController.selfPlayer);
		}

	}
}
