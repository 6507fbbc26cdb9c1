/*
 * Shows one slot for each allowed tetromino in the level and numbers the visible slots in order,
 * giving each click handler its id. It also sizes the background images to fit the slots. Awake
 * records the default background colours so they can be restored after being cleared.
 */
using UnityEngine;
using UnityEngine.UI;

public class TetraDisplay : MonoBehaviour
{
    public GameObject[] noTetra;
    public GameObject[] BGImages;
    public GameObject nextTetraButton;
    private Color[] defaultColor;
    public static TetraDisplay instance;
	void Awake ()
    {
        instance = this;
        defaultColor = new Color[BGImages.Length];
        for (int i = 0; i < BGImages.Length; i++)
        {
            defaultColor[i] = BGImages[i].GetComponent<Image>().color;
        }
	}

	// Update is called once per frame
	void Update ()
    {

    }

    /// <summary>
    /// tetraAllowed is indexed in step with noTetra, so it must be no longer than that array.
    /// </summary>
    public void SetNoTetra(bool[] tetraAllowed)
    {

        //image fond noTetra
        int curentId = 0;
        for (int i = 0; i < tetraAllowed.Length; i++)
        {
            if (tetraAllowed[i] == false)
            {
                noTetra[i].SetActive(false);
            }
            else
            {
                noTetra[i].SetActive(true);
                // Ids are dense: for allowed [false, true, true], slots 1 and 2 get ids 0 and 1.
                noTetra[i].GetComponent<TetraUPClickManager>().tetraID = curentId;
                curentId++;
            }
        }

        // Width is 80 per visible slot plus 100: one slot gives 180, while none gives 100, which
        // is under 120, so the backgrounds shrink to 0 and turn clear.
        int imageWidth = 80 * curentId + 100;
        if(imageWidth < 120)
        {
            imageWidth = 0;
        }
        // The next button appears only when two or more slots are visible.
        if(curentId<2)
        {
            nextTetraButton.SetActive(false);
        }
        else
        {
            nextTetraButton.SetActive(true);
        }

        for (int i = 0; i < BGImages.Length; i++)
        {
            BGImages[i].GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, imageWidth);
            if (imageWidth == 0)
            {
                BGImages[i].GetComponent<Image>().color = Color.clear;
            }
            else
            {
                BGImages[i].GetComponent<Image>().color = defaultColor[i];
            }
        }
    }
}
