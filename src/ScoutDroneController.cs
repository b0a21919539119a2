/*
 * A drone that flies along its owner's aim at its speed, marks each planet it touches on the
 * owner's interface, and removes itself after five seconds. Direction and velocity are set on
 * every client, while only the owner runs the timer and creates markers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;
using UnityEngine.InputSystem;
using Photon.Realtime;
using System;
using TMPro;

public class ScoutDroneController : CharacterController
{
	public WarningUIController warningUIPrefab;

	protected override void Start()
	{
		base.Start();

		// Copies the rotation of the owner's aim object, so transform.right, and with it the
		// velocity, points along the aim.
		transform.rotation = selfPlayerController.selfCharacterController.attackDirectionObject.transform.rotation;
		GetComponent<Rigidbody2D>().velocity = transform.right * speed;

		if (!photonView.IsMine)
		{
			return;
		}

		StartCoroutine(Count(5f));
	}

	private void OnTriggerEnter2D(Collider2D collision)
	{
		if (photonView.IsMine
			&& collision.GetComponent<PlanetController>())
		{
			Vector3 direActPos = collision.transform.position - selfPlayerController.selfCharacterObject.transform.position;
			// The marker sits 30% of the screen height from the screen centre, in the direction
			// from the owner's character to the planet. For example, a 1080-pixel-high screen
			// gives 324 pixels.
			Vector3 distanceOffset = Screen.height * 0.3f * Vector3.Normalize(direActPos);
			Vector3 screenCenter = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
			Vector3 actPos = screenCenter + distanceOffset;

			WarningUIController warningUIController = Instantiate(
				warningUIPrefab, actPos, Quaternion.identity, PlayerController.playerPair[photonView.Owner].selfInterface.transform);
			// The world distance is truncated. For example, 12.7 shows "12ly".
			warningUIController.distanceText.text = ((int)direActPos.magnitude).ToString()+"ly";
		}
	}

	private IEnumerator Count(float time)
	{
		yield return new WaitForSeconds(time);
		// Only the owner runs this coroutine, so the networked destroy is issued once.
		PhotonNetwork.Destroy(gameObject);
	}
}
