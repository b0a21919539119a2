using UnityEngine;

public class PlanetWarningRangeController : MonoBehaviour
{
    public PlanetController selfPlanetController;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        selfPlanetController.OnWarningRangeTriggerStay(collision);
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        selfPlanetController.OnWarningRangeTriggerExit(collision);
    }
}
