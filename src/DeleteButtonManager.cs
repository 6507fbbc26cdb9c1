/*
 * Refreshes the bomb delete button from GameManager's bombCount. Any bombs enable it and show the
 * gamepad icons. Zero disables it, clears its message and makes the icons transparent.
 */
using UnityEngine;
using UnityEngine.UI;

public class DeleteButtonManager : MonoBehaviour {

	public static DeleteButtonManager instance;


	public GameObject messageText;

	public Text count;

	public Image[] buttonsGamepad;


	void Awake () {
		instance = this;
	}

	public void UpdateDeleteBombButton(){
		count.text = string.Empty;
		if(GameManager.instance.bombCount > 0){

			GetComponent<Button>().interactable = true;
			foreach (Image button in buttonsGamepad) {
				button.color = Color.white;
			}

			// A count is shown only from two bombs on, for example "x3". A single bomb leaves the
			// text empty.
			if(GameManager.instance.bombCount > 1)
				count.text = "x" + GameManager.instance.bombCount;
		}else{
			GetComponent<Button>().interactable = false;
			messageText.SetActive(false);
			messageText.GetComponent<Text>().text = string.Empty;

			foreach (Image button in buttonsGamepad) {
				button.color = Color.clear;
			}
		}
	}
}
