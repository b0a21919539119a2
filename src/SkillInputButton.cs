/*
 * An on-screen slot that adds itself to its player's inputControlButtonList at Start. It forwards
 * press, drag and release to whatever skill currently sits in connectedSkill, which SkillTemplate
 * replaces when a skill icon is dropped on the slot.
 */
using Photon.Pun;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SkillInputButton : MonoBehaviour,IPointerDownHandler,IDragHandler,IPointerUpHandler
{
	public PlayerController selfPlayerController;
	public SkillTemplate connectedSkill;

	private void Start()
	{
		selfPlayerController.inputControlButtonList.Add(gameObject);
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		connectedSkill.OnPointerDownSkill();
	}

	public void OnDrag(PointerEventData eventData)
	{
		connectedSkill.OnDragSkill();
	}

	public virtual void OnPointerUp(PointerEventData eventData)
	{
		connectedSkill.OnPointerUpSkill();
	}
}
