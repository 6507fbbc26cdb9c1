/*
 * Hides its game object at startup when running on Android.
 */
using UnityEngine;

public class DeleteTextIfAndroid : MonoBehaviour
{
    void Start()
    {
        if (Application.platform == RuntimePlatform.Android)
            this.gameObject.SetActive(false);
    }
}
