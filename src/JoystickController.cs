/*
 * Turns pointer input on an on-screen joystick into the player's movement direction. Press and
 * drag set PlayerController.inputVector to the unit vector from the joystick centre toward the
 * pointer, and place the knob that direction times joystickRange from its rest spot. Release
 * zeroes the vector and recentres the knob.
 */
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.EventSystems;
public class JoystickController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    public PlayerController selfPlayerController;
    public GameObject joystickCore;
    public float joystickRange;
    private Vector2 joystickCoreStartPosition;

    void Start()
    {
        // The knob's rest position is recorded once, and all later placement is relative to it.
        joystickCoreStartPosition = joystickCore.transform.position;
    }
    public void OnPointerDown(PointerEventData eventData)
    {
        // Normalizing keeps only the direction: a pointer 30 or 300 pixels to the right both give
        // (1,0). A pointer exactly on the centre gives zero.
        selfPlayerController.inputVector = (eventData.position - new Vector2(transform.position.x, transform.position.y)).normalized;
        joystickCore.transform.position = joystickCoreStartPosition + selfPlayerController.inputVector * joystickRange;



    }

    public void OnPointerUp(PointerEventData eventData)
    {
        selfPlayerController.inputVector = Vector2.zero;
        joystickCore.transform.position = joystickCoreStartPosition;


    }
    public void OnDrag(PointerEventData eventData)
    {
        selfPlayerController.inputVector = (eventData.position - new Vector2(transform.position.x, transform.position.y)).normalized;
        joystickCore.transform.position = joystickCoreStartPosition + selfPlayerController.inputVector * joystickRange;



    }
}
