/*
 * Every frame, in the editor as well as at runtime, shows a red warning in Description while no
 * chat AppId is configured in the server settings.
 */
namespace Photon.Chat.Demo
{
    using Photon.Pun;
    using UnityEngine;
    using UnityEngine.UI;

    [ExecuteInEditMode]
    public class ChatAppIdCheckerUI : MonoBehaviour
    {
        public Text Description;

        public bool WizardOpenedOnce;

        public void Update()
        {
            // Starting from an empty string means the warning clears itself on the next frame once
            // an AppId is filled in.
            string current = string.Empty;

            if (string.IsNullOrEmpty(PhotonNetwork.PhotonServerSettings.AppSettings.AppIdChat))
            {
                current = "<Color=Red>WARNING:</Color>\nPlease setup a Chat AppId in the PhotonServerSettings file.";
            }

            this.Description.text = current;
        }
    }
}
