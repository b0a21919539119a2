/*
 * Base for a skill that plays two roles. Its icon can be dragged onto an input slot to bind it,
 * and when a slot forwards press, drag and release, the skill shows the aim arrow, turns the aim
 * object toward the mouse and hides the arrow again. Subclasses override OnPointerUpSkill to act
 * on release after calling the base. InitSkill copies the aim objects from the player's character,
 * so selfPlayerController must be set before Start.
 */
using Photon.Pun;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SkillTemplate : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler,IPointerEnterHandler,IPointerExitHandler
{
	public PlayerController selfPlayerController;
	public SkillEntity skillEntity;
	public GameObject targetSkillInputButton;
	public GameObject attackDirectionObject;
	public GameObject attackArrowObject;
	public Vector3 skillUIPosition;
	public Vector3 attackVector;
	public SkillType skillType;
	public TechnologyTemplate requireTechnology;
	public int level;
	public int metalCost;
	public bool isPress;
	public string descriptionString;

	public virtual void Start()
	{
		InitSkill();
	}

	public void InitSkill()
	{
		attackDirectionObject = selfPlayerController.selfCharacterController.attackDirectionObject;
		attackArrowObject = selfPlayerController.selfCharacterController.attackArrowObject;

		if (selfPlayerController.selfCharacterController is GatekeeperController)
		{
			// Characters that are GatekeeperController get level 8. All others keep the level set
			// in the inspector.
			level = 8;
		}
	}

	public void OnDrag(PointerEventData eventData)
	{
		transform.position = Input.mousePosition;
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		// Swaps the two canvases' sortingOrder. OnPointerUp swaps them again, so the pair returns
		// to its first order. The saved position lets the icon snap back after the drop.
		SortOrderExchange(selfPlayerController.inputControlSet, selfPlayerController.topPanel);
		skillUIPosition = transform.position;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		foreach (GameObject unit in selfPlayerController.inputControlButtonList)
		{
			// Every overlapping slot is rebound, so an icon dropped across two slots binds both.
			// Each bound slot also copies the skill's first-child sprite.
			if (Tool.IsRectTransformOverlap(gameObject, unit))
			{
				unit.GetComponent<SkillInputButton>().connectedSkill = this;
				unit.GetComponent<SkillInputButton>().transform.GetChild(0).GetComponent<Image>().sprite = transform.GetChild(0).GetComponent<Image>().sprite;
			}
		}
		SortOrderExchange(selfPlayerController.inputControlSet, selfPlayerController.topPanel);
		transform.position = skillUIPosition;
	}

	public virtual void OnPointerEnter(PointerEventData eventData)
	{
		// The frame is stored on the player controller, and OnPointerExit destroys whichever frame
		// is stored there.
		selfPlayerController.descriptionFrame = Instantiate(selfPlayerController.descriptionFramePrefab, selfPlayerController.selfInterface.transform);
		selfPlayerController.descriptionFrame.transform.localPosition = Vector3.zero;

		selfPlayerController.descriptionFrame.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = this.descriptionString;
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		Destroy(selfPlayerController.descriptionFrame);
	}

	public void SortOrderExchange(GameObject objectA, GameObject objectB)
	{
		int temp = objectA.GetComponent<Canvas>().sortingOrder;
		objectA.GetComponent<Canvas>().sortingOrder = objectB.GetComponent<Canvas>().sortingOrder;
		objectB.GetComponent<Canvas>().sortingOrder = temp;
	}

	public virtual void OnPointerDownSkill()
	{
		isPress = true;
		attackArrowObject.SetActive(true);
	}

	public virtual void OnDragSkill()
	{
		// The aim is the mouse's world point minus the character's position, with z zeroed before
		// normalizing. For example, an offset of (3, 4) becomes (0.6, 0.8).
		attackVector = selfPlayerController.clientCamera.ScreenToWorldPoint(Input.mousePosition)
		- selfPlayerController.selfCharacterObject.transform.position;

		attackVector = new Vector3(attackVector.x, attackVector.y, 0).normalized;

		attackDirectionObject.transform.right = attackVector;
	}

	public virtual void OnPointerUpSkill()
	{
		isPress = false;
		attackArrowObject.SetActive(false);
	}


	public virtual void OnAIPointerUpSkill()
	{

	}

	public enum SkillType
	{
		Moving,
		Exploring,
		Attack,
		Unit
	}

}
