/*
 * A clickable UI entry that stores a channel name, shows it in its child Text, and on click asks
 * the scene's ChatGui to display that channel.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Photon.Chat.Demo 
{ 
public class ChannelSelector : MonoBehaviour, IPointerClickHandler {
    public string Channel;

    public void SetChannel(string channel)
    {
        this.Channel = channel;
        this.GetComponentInChildren<Text>().text = this.Channel;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        FindObjectOfType<ChatGui>().ShowChannel(this.Channel);
    }
}
}
