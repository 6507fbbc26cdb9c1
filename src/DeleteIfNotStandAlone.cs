/*
 * Hides its game object at startup unless running as a Windows, macOS or Linux standalone player
 * build.
 */
using UnityEngine;

public class DeleteIfNotStandAlone : MonoBehaviour
{
    void Start()
    {
        // Deactivating also hides all child objects.
        if (Application.platform != RuntimePlatform.WindowsPlayer && Application.platform != RuntimePlatform.OSXPlayer && Application.platform != RuntimePlatform.LinuxPlayer)
            this.gameObject.SetActive(false);
    }
}
