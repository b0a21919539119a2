using UnityEngine;
using Photon.Pun;
using Photon.Realtime;

public class CharacterWarningRangeController : MonoBehaviour
{
    public CharacterController selfCharacterController;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    void OnTriggerEnter2D(Collider2D collision)
    {
        selfCharacterController.OnWarningRangeTriggerEnter(collision);
    }
    void OnTriggerStay2D(Collider2D collision)
    {
        selfCharacterController.OnWarningRangeTriggerStay(collision);
    }
    void OnTriggerExit2D(Collider2D collision)
    {
        selfCharacterController.OnWarningRangeTriggerExit(collision);
    }
}
