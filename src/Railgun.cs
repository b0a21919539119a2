/*
 * On release, the base call hides the aim arrow. With at least 1 metal, it then spawns a networked
 * bullet beside the character along the aim, tags it with this view's controller, charges one
 * metal and plays a sound.
 */
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class Railgun : SkillTemplate
{
	public override void OnPointerUpSkill()
	{
		base.OnPointerUpSkill();

		if (selfPlayerController.metalCount >= 1)//可以扣钱
		{
			Vector3 createPos = selfPlayerController.selfCharacterObject.transform.position + attackVector;
			BulletController bullet = PhotonNetwork.Instantiate("Bullet", createPos, Quaternion.identity).GetComponent<BulletController>();
			bullet.selfPlayer = selfPlayerController.photonView.Controller;
			bullet.attackVector = Vector3.Normalize(attackVector);
			selfPlayerController.metalCount--;

			GetComponent<AudioSource>().Play();
		}
	}
}
