using UnityEngine;

public class DeleteIfNotStandAlone : MonoBehaviour
{
    void Start()
    {
        // Runs on every platform; deactivating also hides all child objects.
        this.gameObject.SetActive(false);
    }
}
