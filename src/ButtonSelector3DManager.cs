/*
 * Hides a 3D level selector button when its level is above maxLevel, or above the demo limit in
 * demo mode. Otherwise it forwards clicks and camera moves to LevelSelector3DManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonSelector3DManager : MonoBehaviour {


	public Transform cameraMarker;
	public int levelId;
	// Use this for initialization
	public void Start () {
		if(levelId > SaveManager.instance.saveState.maxLevel || (SaveManager.instance.demo && levelId > SaveManager.instance.demoLevelNb)){
			Button b = GetComponent<Button>();
			b.interactable = false;
			this.gameObject.SetActive(false);
		}


	}
	
	public void loadlevel(){
		LevelSelector3DManager.instance.clickOnLevel(levelId);
	}

	public void moveCam(){
		LevelSelector3DManager.instance.moveCam(cameraMarker.position,true);
	}

}
