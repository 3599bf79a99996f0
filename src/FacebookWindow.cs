/*
 * Panel that connects through Online.main only when offline, logs out only when online, and shows
 * the local profile's name and avatar, refreshing them whenever it is enabled and after a connect
 * finishes.
 */
using UnityEngine;
using TMPro;

public class FacebookWindow : MonoBehaviour {
    public TextMeshProUGUI nameLabel;
    public UserAvatarUI userAvatarUI;

    public void Connect() {
        if (Online.main.mode == FacebookMode.Offline) {
            StartCoroutine(ConnectCoroutine());
        }
    }
    /// <summary>
    /// Waits for the connect routine to complete before refreshing, so the label and avatar show
    /// the profile that login produced.
    /// </summary>
    System.Collections.IEnumerator ConnectCoroutine() {
        yield return Online.main.Connect(true);
        Refresh();
    }
    public void Disconnect() {
        if (Online.main.mode == FacebookMode.Online) {
            Online.main.Logout();
        }
    }
    void OnEnable() {
        Refresh();
    }

    private void OnDisable() {
        
    }

    public void Refresh() {
        if (nameLabel) {
            nameLabel.text = ProfileAssistant.main.RealLocalProfile.name;
        }
        userAvatarUI.Refresh();
    }
}
