/*
 * A UI marker whose distance label is filled in by its creator; Destroy() removes the whole
 * marker.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WarningUIController : MonoBehaviour
{
    public TextMeshProUGUI distanceText;
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void Destroy()
    {
        Destroy(gameObject);
    }

}
