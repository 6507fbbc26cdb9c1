/*
 * Sets the state of the next-world button in the world view from MenuManager's current world and
 * the counts in SaveManager. Each world has a star threshold and a trophy threshold, and a nonzero
 * trophy threshold takes precedence. Until the threshold is met the button stays locked and shows
 * a count/threshold text. MenuManager.displayButton calls updateButton, and the later checks
 * inside it override the threshold result.
 */
using UnityEngine;
using UnityEngine.UI;

public class NextWorldButtonMenuManager : MonoBehaviour {
    
    public static NextWorldButtonMenuManager instance;
    
    /// <summary>
    /// Both arrays are indexed by currentWorld - 1. A trophy entry of 0 means the star threshold
    /// applies to that world.
    /// </summary>
    public int[] starUnlock;
    public int[] trophyUnlock;

    public GameObject cadenas;

    public GameObject star;
    public GameObject trophy;

    public Text StarText;

    private void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// Scale is restored first because the last-world case shrinks the button to zero. For example,
    /// with a threshold of 30 stars and 25 earned, the button stays locked and the text reads
    /// 25/30.
    /// </summary>
    public void updateButton()
    {
        transform.localScale = Vector3.one;

        if(trophyUnlock[MenuManager.instance.currentWorld - 1] != 0)
        {
            star.SetActive(false);
            trophy.SetActive(true);
            
            if (SaveManager.instance.saveState.trophiesCount >= trophyUnlock[MenuManager.instance.currentWorld - 1])
            {
                GetComponent<Button>().interactable = true;
                cadenas.SetActive(false);
            }
            else
            {
                GetComponent<Button>().interactable = false;
                cadenas.SetActive(true);
                StarText.text = "" + SaveManager.instance.saveState.trophiesCount + "/" + trophyUnlock[MenuManager.instance.currentWorld - 1];
            }
        }
        else
        {
            star.SetActive(true);
            trophy.SetActive(false);

            if (SaveManager.instance.saveState.starCount >= starUnlock[MenuManager.instance.currentWorld - 1])
            {
                GetComponent<Button>().interactable = true;
                cadenas.SetActive(false);
            }
            else
            {
                GetComponent<Button>().interactable = false;
                cadenas.SetActive(true);
                StarText.text = "" + SaveManager.instance.saveState.starCount + "/" + starUnlock[MenuManager.instance.currentWorld - 1];
            }
        }
        // Once maxLevel equals the full level count, the button is enabled whatever the
        // thresholds; the lock icon is left as set above.
        if (SaveManager.instance.saveState.maxLevel == MenuManager.instance.levelByWorld * MenuManager.instance.WorldNb)
        {
            GetComponent<Button>().interactable = true;
        }

        // The last world has no next world, so the button is disabled and hidden by zero scale.
        // This check runs last so it wins over everything above.
        if (MenuManager.instance.currentWorld == MenuManager.instance.WorldNb)
        {
            GetComponent<Button>().interactable = false;
            transform.localScale = Vector3.zero;
            cadenas.SetActive(false);
        }
    }
}
