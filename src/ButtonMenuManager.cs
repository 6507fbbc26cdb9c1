/*
 * Sets up one level button in the level menu. updateButton writes its label, hides it past the
 * last level, and locks it past the save's maxLevel. It then starts a delayed star reveal. A click
 * stores the level in the save and loads the Main scene; a click on the lock asks MenuManager to
 * buy the next level.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;



public class ButtonMenuManager : MonoBehaviour {

	public int levelNb;
	public Text levelText; 
	public Button levelButton;
	public GameObject[] starsOK;
	public GameObject StarButtonFX;
	public GameObject cadenas;

	private int levelID;

	public GameObject newImage;

	// Use this for initialization
	public void Start () {
	
	}

	public void updateButton(Color c,int world){

		int level = levelNb;


		int currWorld = SaveManager.instance.saveState.currentWorld;

		levelText.text = currWorld + "-" + level;

		// Global index of the level. With 10 levels per world, world 2 level 3 gives 13.
		levelID = (currWorld - 1) * (MenuManager.instance.levelByWorld) + level;

		//uncomplete all stars
		for (int i = 0; i < starsOK.Length; i++) {
			starsOK[i].SetActive(false);
		}

		//cadenas
		int tmpID = (world - 1) * (MenuManager.instance.levelByWorld) + level;
		if(tmpID > MenuManager.instance.LevelNb){ //hide buttons if level doesnt exists.(case on try a level 40 for example)
			this.gameObject.SetActive(false);
			return;
		}


		// Locked levels stay visible. Only the lock of the level right after maxLevel is
		// clickable: with maxLevel 5, level 6 can be bought and level 7 cannot.
		if(tmpID > SaveManager.instance.saveState.maxLevel){
			
			cadenas.SetActive(true);
			GetComponent<Button>().interactable = false;
			if(tmpID == SaveManager.instance.saveState.maxLevel + 1){
				cadenas.GetComponent<Button>().interactable = true;
			}else{
				cadenas.GetComponent<Button>().interactable = false;
			}
		}else{
			cadenas.SetActive(false);
			GetComponent<Button>().interactable = true;
		}

		newImage.SetActive(false);
		StartCoroutine(Istars(levelID,currWorld));


	
	}


	IEnumerator Istars(int level,int world){
		int l = levelNb - 1;
		// Staggers the reveal by button number, so button 6 waits 0.2 s. It gives up if the world
		// changed during the wait.
		yield return new WaitForSeconds(0.04f * l);
		if(world != SaveManager.instance.saveState.currentWorld)yield break;
		for (int i = 0; i < starsOK.Length; i++) {

			if(i < SaveManager.instance.saveState.starLevel[level]){
				// Turning off the previous star leaves only the star at index count minus 1
				// active. For two stars, index 0 lights, then index 1 replaces it.
				if(i>0)starsOK[i-1].SetActive(false);
				starsOK[i].SetActive(true);

			}else{
				starsOK[i].SetActive(false);
			}

			yield return new WaitForSeconds(0.01f);
		}
	}

	public void onClick(){
		SaveManager.instance.saveState.loadedLevel = levelID;
		SaveManager.instance.save();
		SceneLoader.instance.loadScene("Main");
	}

	public void onClickOnCadenas(){
		MenuManager.instance.buyNextlevel();
	}

}
