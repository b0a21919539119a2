/*
 * Base for buildings shown in a planet's UI. Pressing one adds it to its planet's building list
 * and runs the overridable building hook; the other pointer events do nothing.
 */
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;

public class PlanetBuildingTemplate : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler, IPointerEnterHandler, IPointerExitHandler
{
    public PlanetController selfPlanetController;
    public void OnDrag(PointerEventData eventData)
    {
    }

    public virtual void OnPointerDown(PointerEventData eventData)
    {
        // The Contains check registers each building instance once, so repeated presses on the
        // same instance do not run OnPointerDownBuilding again.
        if (!selfPlanetController.planetBuildingList.Contains(this))
        {
            selfPlanetController.planetBuildingList.Add(this);
            OnPointerDownBuilding();
        }
    }

    public virtual void OnPointerDownBuilding() 
    {
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
    }

    public void OnPointerExit(PointerEventData eventData)
    {
    }

    public void OnPointerUp(PointerEventData eventData)
    {
    }
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
