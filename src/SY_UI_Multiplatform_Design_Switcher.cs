/*
 * On start, hides the keyboard hint object when one is assigned and disables this object's Image;
 * the controller sprite fields are not read by this class.
 */
using UnityEngine;
using UnityEngine.UI;

public class SY_UI_Multiplatform_Design_Switcher : MonoBehaviour
{
    public Sprite Xbox_Controller_Button;
    public Sprite PlayStation_Controller_Button;
    public Sprite PlayStationVita_Controller_Button;
    public Sprite Nintendo_Controller_Button;
    public GameObject keyboardText;
    void Start()
    {
        if (keyboardText != null)
            keyboardText.SetActive(false);
        GetComponent<Image>().enabled = false;
    }
}
