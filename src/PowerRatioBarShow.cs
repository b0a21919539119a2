/*
 * Shows the owner name of one power-bar segment while the pointer is over it and hides it on exit.
 * Segments without an owner read "Local", and a player's name takes that player's colour from
 * playerPair.
 */
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class PowerRatioBarShow : MonoBehaviour,IPointerEnterHandler,IPointerExitHandler
{
	public TextMeshProUGUI ownerText;
	public Photon.Realtime.Player owner;

	public void OnPointerEnter(PointerEventData eventData)
	{
		ownerText.enabled = true;
		if (owner != null)
		{
			ownerText.text = owner.NickName;

			ownerText.color = PlayerController.playerPair[owner].powerColor;
		}
		else
		{
			ownerText.text = "Local";
		}
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		ownerText.enabled = false;
	}
}
