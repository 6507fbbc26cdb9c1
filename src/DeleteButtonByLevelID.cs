using UnityEngine;
using UnityEngine.UI;

public class DeleteButtonByLevelID : MonoBehaviour {

	public int level;
	public Text buttonText;

	// Use this for initialization
	void Start () {
	
		// For levels below `level`, a Button is disabled and blanked and any other object is
		// deactivated.
		if(GameManager.instance.levelID < level){
			
			if(GetComponent<Button>()){ //clear the text
				GetComponent<Button>().interactable = false;
				buttonText.text = string.Empty;
			}else{ //hide the button
				this.gameObject.SetActive(false);
			}
		}


	}

}
