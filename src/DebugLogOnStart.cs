/*
 * Logs the configured message once when the object starts.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DebugLogOnStart : MonoBehaviour {
    public string message;

    private void Start() {
        Debug.Log(message);
    }
}
