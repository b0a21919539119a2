/*
 * Fills one planet entry in the management UI with the planet's sprite and ID. The background is
 * green when the viewing player owns the planet, blue when it is neutral, and red otherwise. Only
 * owned planets get copies of the tech tree's building templates, each linked back to this planet.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class PlanetManagementUnitController : MonoBehaviour
{
    public PlayerController selfPlayerController;
    public PlanetController selfPlanetController;
    public Image planetIcon;

    public Image planetIconbackground;

    public GameObject buildingFrame;

    public TextMeshProUGUI planetNameText;
    // Start is called before the first frame update
    void Start()
    {
        planetIcon.sprite = selfPlanetController.GetComponent<SpriteRenderer>().sprite;
        
        planetNameText.text = selfPlanetController.planetID.ToString();

        if (selfPlanetController.ownerPlayer == selfPlayerController.selfPlayer)//己方
        {
            for (int i = 0; i < selfPlayerController.selfTechnologyTree.planetBuildingList.Count; i++)
            {
                PlanetBuildingTemplate newObject = Instantiate(selfPlayerController.selfTechnologyTree.planetBuildingList[i], buildingFrame.transform);
                newObject.selfPlanetController = selfPlanetController;
                // Each building is shifted 20 units right per index, so the third sits at +40.
                newObject.transform.localPosition += new Vector3(i * 20, 0, 0);
            }
            planetIconbackground.color = Color.green;
        }
        else if (selfPlanetController.ownerPlayer.Equals("Local") && selfPlanetController.defendArmy <= 0)//中立
        {
            planetIconbackground.color = Color.blue;
        }
        else//敵方
        { 
            // This branch covers planets owned by other players and "Local" planets that still
            // have a defending army.
            planetIconbackground.color = Color.red;
        }
    }
}
