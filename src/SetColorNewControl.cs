/*
 * Gives this object's Image colorWhenActivated only when GameManager's current level id equals
 * levelActive.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetColorNewControl : MonoBehaviour
{
    public int levelActive;
    public Color32 colorWhenActivated;
    // Use this for initialization
    void Start()
    {
        if(GameManager.instance.levelID == levelActive)
        {
            GetComponent<Image>().color = colorWhenActivated;
        }
	}
}
