/*
 * Shows the hint prefab for the current level, if there is one. The prefab is picked by levelID
 * from explications, then stretched over this object and scaled to 75%. reActivate and deActivate
 * show or hide it through ExplicationsScript.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExplicationsManager : MonoBehaviour {

	public static ExplicationsManager instance;
	public GameObject[] explications;

	public GameObject explicationDisplay;
	private GameObject explication;
	// Use this for initialization
	void Start () {
		instance = this;
		explicationDisplay.SetActive(false);
		// Null entries mean no hint.
		if(GameManager.instance.levelID < explications.Length && explications[GameManager.instance.levelID] != null){


			explication = Instantiate(explications[GameManager.instance.levelID]);
			explication.transform.SetParent(this.transform);

			explication.GetComponent<RectTransform>().anchorMin = Vector2.zero;
			explication.GetComponent<RectTransform>().anchorMax = Vector2.one;

			explication.GetComponent<RectTransform>().localScale = Vector3.one * 0.75f;

			explication.GetComponent<RectTransform>().localPosition = Vector3.zero;

			explicationDisplay.SetActive(true);
		}

	}

	public void reActivate(){
		if(explication == null)return;
		// Works as a toggle: a hidden hint is shown and its animation restarted, and a visible one
		// is removed.
		if(!explication.activeSelf){
			explication.SetActive(true);
			explication.GetComponent<ExplicationsScript>().activate();
		}else{
			explication.GetComponent<ExplicationsScript>().removeExplications();
		}
	}

	public bool deActivate(){
		if(explication == null)return false;
		if(explication.activeSelf){
			explication.GetComponent<ExplicationsScript>().removeExplications();
			// True means a hint was visible and has now been hidden.
			return true;		}

		return false;
	}

}
