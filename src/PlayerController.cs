/*
 * Runs one human's or AI's side of a networked match. It registers itself in a shared static map
 * keyed by its player object, shows its own resource counts every frame, and redraws the top
 * panels through RefreshData whenever something asks for it. Start must run InitPlayer before
 * InitPanel, because InitPlayer sets up the map entry and decides which interface is visible. The
 * button handlers change panelType, targetPlanet or the investigation level, then call
 * RefreshData. Colour and resource counts reach the other clients through OnPhotonSerializeView,
 * and RPCs can replace selfPlayer or metalCount remotely.
 */
using Photon.Pun;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PlayerController : MonoBehaviourPunCallbacks, IPunObservable
{
	public static int playerAmount;
	public static int aiAmount;
	/// <summary>
	/// Shared by every instance on this client and keyed by selfPlayer. InitPlayer fills it, and
	/// power bars, skills, drones and RPC handlers read it to find a controller from its owner.
	/// </summary>
	public static Dictionary<object, PlayerController>playerPair = new Dictionary<object, PlayerController>();

	/// <summary>
	/// Holds only the current planet's bar segments, because RefreshData destroys and clears them
	/// before it builds new ones.
	/// </summary>
	public List<PowerRatioBarShow>powerRatioBar = new List<PowerRatioBarShow>(); 
	/// <summary>
	/// Each SkillInputButton adds itself here at Start. SkillTemplate checks a dropped skill icon
	/// against these slots.
	/// </summary>
	public List<GameObject>inputControlButtonList = new List<GameObject>();
	/// <summary>
	/// Panel 3 builds one management row for each entry, in list order.
	/// </summary>
	public List<PlanetController> planetControllerList = new List<PlanetController>();
	public List<PlanetManagementUnitController>planetManagementUnitList = new List<PlanetManagementUnitController>();

	/// <summary>
	/// Holds a Photon.Realtime.Player for a human, or another object for an AI. It picks the camera
	/// and interface setup in InitPlayer and is the key into playerPair and each planet's
	/// ownerLeftArmy.
	/// </summary>
	public object selfPlayer;
	public CharacterController selfCharacterController;
	public AIController aiController;
	public Animator playerAnimator;
	public Civilization selfCivilization;
	public TechnologyTree selfTechnologyTree;

	public Image planetFrameBackground;
	public Image planetFrameIcon;
	public Camera clientCamera;

	public PlanetController targetPlanet;
	public PlanetManagementUnitController planetManagementUnitPrefab;
	/// <summary>
	/// Investigation level per planet. Level 0 shows only placeholders, level 1 adds hp, resources
	/// and the army ratio, and level 2 adds the power split and the coexist action. RefreshData and
	/// the coexist handler index this directly, so the target planet needs an entry or the lookup
	/// throws KeyNotFoundException.
	/// </summary>
	public Dictionary<PlanetController, int>planetInvestigationLevelPair = new Dictionary<PlanetController, int>();

	public int metalCount, gasCount, nuclearCount;
	/// <summary>
	/// RefreshData shows the topPanel child at index panelType minus one.
	/// </summary>
	public int panelType;//非UI上下栏的类型，0无，1行星，2科技树，3星球管理
	public Color powerColor;
	public Vector2 inputVector;
	public PowerRatioBarShow powerRatioBarPrefab;

	public Button closestPlanetButton;

	public GameObject selfCharacterObject;
	public GameObject selfInterface;
	public GameObject inputControlSet;
	public GameObject topPanel;
	public GameObject restartButton;
	public GameObject planetPanel;
	public GameObject planetHpBar;
	public GameObject planetDefendRatioBar;
	public GameObject planetCoexistButton;
	public GameObject skillPanelContent;
	public GameObject technologyPanelContent;
	public GameObject powerRatioFrame;
	public GameObject planetManagementPanel;
	public GameObject planetManagementPanelContent;

	public GameObject descriptionFramePrefab;
	public GameObject descriptionFrame;

	public TextMeshProUGUI resourceTableMetalCountText;
	public TextMeshProUGUI resourceTableGasCountText;
	public TextMeshProUGUI resourceTableNuclearCountText;
	public TextMeshProUGUI planetHpText;
	public TextMeshProUGUI planetDefendRatioText;
	public TextMeshProUGUI planetPowerPercentText;
	public TextMeshProUGUI planetMetalCountText;
	public TextMeshProUGUI planetGasCountText;
	public TextMeshProUGUI planetNuclearCountText;

	public TextMeshProUGUI noticeText;

	private void Start()
	{
		InitPlayer();
		InitPanel();//开局初始化一次，开局得先加载人
	}

	private void Update()
	{
		// Only the owning client writes this text. Remote copies get their counts through
		// OnPhotonSerializeView.
		if (!photonView.IsMine)
		{
			return;
		}

		//自身资源表
		resourceTableMetalCountText.text = "Metal:" + metalCount.ToString();
		resourceTableGasCountText.text = "Gas:" + gasCount.ToString();
		resourceTableNuclearCountText.text = "Nuclear:" + nuclearCount.ToString();
	}

	public void OnMove(InputAction.CallbackContext callback)
	{
		// The Vector3 is assigned to a Vector2 field, so its z is dropped.
		inputVector =new Vector3(callback.ReadValue<Vector2>().x, callback.ReadValue<Vector2>().y);
	}

	public void InitPlayer()
	{
		// Hidden for everyone first; only a human owner on the master client turns it back on
		// below.
		restartButton.SetActive(false);

		if (photonView.IsMine)
		{
			// Only the owner picks the colour. Other clients receive it through
			// OnPhotonSerializeView.
			float red = UnityEngine.Random.Range(0f, 1f);
			float green = UnityEngine.Random.Range(0f, 1f);
			float blue = UnityEngine.Random.Range(0f, 1f);
			powerColor = new Color(red, green, blue);

			if (selfPlayer is Photon.Realtime.Player) //自己是玩家
			{
				clientCamera.enabled = true;
				GetComponent<PlayerInput>().enabled = true;
				restartButton.SetActive(PhotonNetwork.IsMasterClient);
			}
			else //自己是AI
			{
				// An AI's interface stays active but becomes transparent and ignores raycasts. A
				// remote copy's interface is deactivated outright instead.
				selfInterface.GetComponent<CanvasGroup>().alpha = 0f;
				selfInterface.GetComponent<CanvasGroup>().blocksRaycasts = false;
			}
		}
		else
		{
			selfInterface.SetActive(false);
		}

		// Dictionary.Add throws on a duplicate key, so each player object may get only one
		// controller on this client. selfPlayer must also be set before Start, because a null key
		// throws as well.
		playerPair.Add(selfPlayer, this);
		Photon.Realtime.Player player = selfPlayer as Photon.Realtime.Player;
		transform.name = player != null ? "player:" + player.NickName : selfPlayer.ToString();
	}

	public void InitPanel()
	{
		if (!photonView.IsMine)
		{
			return;
		}

		//绘制科技树
		selfTechnologyTree = Instantiate(selfCivilization.selfTechnologyTree, technologyPanelContent.transform);
		selfTechnologyTree.selfPlayerController = this;
	}

	/// <summary>
	/// 
	/// 更新权力图层，当有外部刷新需求的时候
	/// </summary>
	public void RefreshData()
	{
		//界面整顿
		for (int unit = 0; unit < 4; unit++)
		{
			// Hides the first four topPanel children, then shows one again when panelType is above
			// 0. For example, panelType 3 shows child 2, and panelType 0 leaves all four hidden.
			topPanel.transform.GetChild(unit).GetComponent<CanvasGroup>().alpha = 0f;
			topPanel.transform.GetChild(unit).GetComponent<CanvasGroup>().blocksRaycasts = false;
		}
		if (panelType > 0)
		{
			topPanel.transform.GetChild(panelType - 1).GetComponent<CanvasGroup>().alpha = 1f;
			topPanel.transform.GetChild(panelType - 1).GetComponent<CanvasGroup>().blocksRaycasts = true;
		}

		if (panelType == 1)//初始化行星面板
		{
			//最近星球按钮贴图更新
			if (selfCharacterController.closestPlanet != null)
			{
				closestPlanetButton.GetComponent<Image>().sprite = selfCharacterController.closestPlanet.GetComponent<SpriteRenderer>().sprite;
			}

			//如果没有锁定星球，则锁定最近的星球
			if (targetPlanet == null)
			{
				if (selfCharacterController.closestPlanet != null)
				{
					targetPlanet = selfCharacterController.closestPlanet;
				}
				else
				{
					topPanel.transform.GetChild(0).GetComponent<CanvasGroup>().alpha = 0f;
					topPanel.transform.GetChild(0).GetComponent<CanvasGroup>().blocksRaycasts = false;
					return;
				}
			}

			//颜色属性
			if (targetPlanet.ownerPlayer == selfPlayer)//自己的星球颜色
			{
				planetFrameBackground.color = Color.green;
			}
			else if (targetPlanet.ownerPlayer.Equals("Local") && !targetPlanet.planetAnimator.GetBool("WarningMode"))//无主星球颜色
			{
				planetFrameBackground.color = Color.blue;
			}
			else//别人的星球颜色
			{
				planetFrameBackground.color = Color.red;
			}
			//图片属性
			planetFrameIcon.sprite = targetPlanet.GetComponent<SpriteRenderer>().sprite;

			//调查前属性
			planetHpText.text = "Hp:" + "????" + "/" + "????";
			planetHpBar.transform.localScale = Vector3.one;

			planetPowerPercentText.text = "Domination:";
			planetDefendRatioText.text = "ATK/DEF:" + "?";

			planetMetalCountText.text = "Metal:" + "?";
			planetGasCountText.text = "Gas:" + "?";
			planetNuclearCountText.text = "Nuclear:" + "?";

			planetCoexistButton.GetComponentInChildren<TextMeshProUGUI>().text = "Investigate";

			//删除进度条
			foreach (PowerRatioBarShow unit in powerRatioBar)
			{
				Destroy(unit.gameObject);
			}
			powerRatioBar.Clear();

			//调查后属性
			if (planetInvestigationLevelPair[targetPlanet] >= 1)
			{
				//基础内容
				planetHpText.text = "Hp:" + targetPlanet.hp + "/" + targetPlanet.hpMax;
				// The width is the hp fraction. For example, 30 of 120 gives 0.25.
				planetHpBar.transform.localScale = new Vector3((float)targetPlanet.hp / targetPlanet.hpMax, 1f, 1f);

				planetMetalCountText.text = "Metal:" + targetPlanet.metalCount;
				planetGasCountText.text = "Gas:" + targetPlanet.gasCount;
				planetNuclearCountText.text = "Nuclear:" + targetPlanet.nuclearCount;

				// ownerLeftArmy must contain selfPlayer, or this lookup throws.
				planetDefendRatioText.text = "ATK/DEF:" + (int)targetPlanet.ownerLeftArmy[selfPlayer] + "/" + targetPlanet.defendArmy;
				if (targetPlanet.ownerLeftArmy[selfPlayer] > 0f)
				{
					// Own army divided by own plus defenders. For example, 30 against 10 gives
					// 0.75. An own count of 0 or below collapses the bar instead of dividing.
					planetDefendRatioBar.transform.localScale = new Vector3(
						targetPlanet.ownerLeftArmy[selfPlayer] / (targetPlanet.ownerLeftArmy[selfPlayer] + targetPlanet.defendArmy), 1f, 1f
						);
				}
				else
				{
					planetDefendRatioBar.transform.localScale =  Vector3.zero;
				}

				//调查到了等级2以上，解锁详细信息仪表盘
				if (planetInvestigationLevelPair[targetPlanet] >= 2)
				{
					// The total is needed before the loop, because every share and bar width is
					// relative to it.
					float sumPower = 0f;
					foreach (float unit in targetPlanet.ownerPowerNumber.Values)
					{
						sumPower += unit;
					}
					float barDisplayLength = 0f;

					foreach (KeyValuePair<object, float> unit in targetPlanet.ownerPowerNumber)
					{
						PowerRatioBarShow powerRatioBarIndividual = Instantiate(
							powerRatioBarPrefab, powerRatioFrame.transform.position, Quaternion.identity, powerRatioFrame.transform);
						// Every bar after the first is scaled by the share not yet covered. For
						// example, with shares 60 and 40 the first bar keeps the prefab width and
						// the second is multiplied by (100 - 60) / 100 = 0.4.
						if (barDisplayLength > 0f)
						{
							powerRatioBarIndividual.transform.localScale = new Vector3(
								powerRatioBarIndividual.transform.localScale.x * (sumPower - barDisplayLength) / sumPower,
								powerRatioBarIndividual.transform.localScale.y, 1f
							);
						}
						barDisplayLength += unit.Value;
						powerRatioBar.Add(powerRatioBarIndividual);

						if (unit.Key is Photon.Realtime.Player)//这是除开local以外的能源数据读取
						{
							Photon.Realtime.Player player = (unit.Key as Photon.Realtime.Player);

							// Throws if that player has no controller registered on this client.
							Color playerColor = playerPair[player].powerColor;
							powerRatioBarIndividual.GetComponent<Image>().color = playerColor;
							powerRatioBarIndividual.owner = player;
							powerRatioBarIndividual.name = player.NickName;

							// The percentage is truncated to an int. For example, 1 of 3 shows 33.
							planetPowerPercentText.text += string.Format(
									"<color=#{0}>{1}({2}%)</color>", ColorUtility.ToHtmlStringRGB(playerColor), player.NickName, (int)(unit.Value / sumPower * 100f)
								);
						}
						else//Local
						{
							powerRatioBarIndividual.name = "Local";

							// When every share is zero the Local entry shows 100 instead of
							// dividing by zero.
							planetPowerPercentText.text += string.Format(
									"Local({0}%)", sumPower > 0f ? (int)(unit.Value / sumPower * 100f) : 100
								);
						}
					}

					//共生按钮显示：星球拥有者=自己，按钮颜色格林，且内容变更文本与星球当前状态同步变更
					if (targetPlanet.ownerPlayer == selfPlayer)
					{
						planetCoexistButton.GetComponent<Image>().color = Color.green;
						planetCoexistButton.GetComponentInChildren<TextMeshProUGUI>().text = targetPlanet.GetComponent<Animator>().GetBool("CoexistMode") ? "Cancel" : "Coexist";

					}
					else
					{
						planetCoexistButton.GetComponent<Image>().color = Color.blue;
					}
				}
			}
		}
		else if (panelType == 3)//初始化星球管理面板
		{
			// The rows are rebuilt from scratch on every refresh, so they always match
			// planetControllerList.
			foreach (PlanetManagementUnitController unit in planetManagementUnitList)
			{
				Destroy(unit.gameObject);
			}
			planetManagementUnitList.Clear();

			for (int i = 0; i < planetControllerList.Count; i++)
			{
				PlanetManagementUnitController planetManagementUnitController = Instantiate(
					planetManagementUnitPrefab, planetManagementPanelContent.transform);
				// Each row moves 320 units further down. For example, the third row (i = 2) sits
				// at -640.
				Vector3 posOffset = new Vector3(0, i * -320, 0f);
				planetManagementUnitController.transform.localPosition += posOffset;
				planetManagementUnitList.Add(planetManagementUnitController);
				planetManagementUnitController.selfPlayerController = this;
				planetManagementUnitController.selfPlanetController = planetControllerList[i];
			}
		}

	}

	public void OnClickPanelButton(int panelType)
	{
		this.panelType = panelType;
		// The animator and RefreshData both read the same value, so the panel animation and the
		// layout stay in step.
		playerAnimator.SetInteger("PanelType", panelType);
		RefreshData();
	}

	public void OnClickPlanetPanelBreakdownButton()
	{
		if (targetPlanet != null)
		{
			targetPlanet.BreakdownFromPlayer(this);
		}
		RefreshData();
	}

	public void OnClickPlanetPanelCoexistButton()
	{
		if (targetPlanet != null)
		{
			// Below level 2 each click raises the investigation level by one. From level 2 on, the
			// click asks the planet to coexist instead.
			if (planetInvestigationLevelPair[targetPlanet] < 2)
			{
				planetInvestigationLevelPair[targetPlanet]++;
			}
			else
			{
				targetPlanet.CoexistFromPlayer(this);
			}
		}
		RefreshData();
	}

	public void OnClickClosestPlanetButton()
	{
		if (selfCharacterController.closestPlanet != null)
		{
			targetPlanet = selfCharacterController.closestPlanet;
		}
		RefreshData();
	}

	public void OnClickRestartButton()
	{
		// Loads the scene on this client only, through SceneManager and not PhotonNetwork.
		SceneManager.LoadScene("RoomScene");
	}

	[PunRPC]
	public void RpcUpdateNoticeText(string receiveNoticeString)
	{
		// Whichever instance receives the call, the text goes to the local player's controller.
		// The local player therefore has to be present in playerPair.
		playerPair[PhotonNetwork.LocalPlayer].noticeText.text = receiveNoticeString;
	}



	[PunRPC]
	public void RpcPlayerChange(ExitGames.Client.Photon.Hashtable changedProps)
	{
		// Keys that are absent leave the current value. metalCount is unboxed with a cast, so it
		// must arrive as an int.
		selfPlayer = changedProps.ContainsKey("SelfPlayer") ? changedProps["SelfPlayer"] : selfPlayer;

		metalCount = changedProps.ContainsKey("metalCount") ? (int)changedProps["metalCount"] : metalCount;
	}

	public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		// Reads must follow the write order exactly: colour, then metal, gas and nuclear.
		if (stream.IsWriting)//is my
		{
			stream.SendNext(new Vector3(powerColor.r, powerColor.g, powerColor.b));

			stream.SendNext(metalCount);
			stream.SendNext(gasCount);
			stream.SendNext(nuclearCount);
		}
		else//others
		{
			// The colour travels as a Vector3 of r, g and b. Alpha is not sent, so the rebuilt
			// Color has alpha 1.
			var receiveColor = (Vector3)stream.ReceiveNext();
			metalCount = (int)stream.ReceiveNext();
			gasCount = (int)stream.ReceiveNext();
			nuclearCount = (int)stream.ReceiveNext();

			Color syncColorData = new Color(receiveColor.x, receiveColor.y, receiveColor.z);

			if (powerColor != syncColorData)
			{
				powerColor = syncColorData;
			}
		}
	}
}
