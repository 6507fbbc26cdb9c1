/*
 * Hides and disables the previous-world menu button while MenuManager shows world 1, and shows and
 * enables it otherwise; other code calls updateButton through the static instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class PreviousWorldButtonMenuManager : MonoBehaviour
{
    public static PreviousWorldButtonMenuManager instance;
    private void Awake()
    {
        instance = this;
    }

    public void updateButton()
    {
        if(MenuManager.instance.currentWorld == 1)
        {
            GetComponent<Button>().interactable = false;
            // Scaling to zero hides the button visually, and setting interactable to false stops
            // it taking clicks.
            transform.localScale = Vector3.zero;
        }
        else
        {
            GetComponent<Button>().interactable = true;
            transform.localScale = Vector3.one;
        }
    }
}
