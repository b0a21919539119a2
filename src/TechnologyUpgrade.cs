using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class TechnologyUpgrade : PlanetBuildingTemplate
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public override void OnPointerDownBuilding()
    {

    }
}
