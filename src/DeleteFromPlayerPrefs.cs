/*
 * Deactivates its object unless the saved controleMode equals valueToCheck.
 */
using UnityEngine;

public class DeleteFromPlayerPrefs : MonoBehaviour {

	public int valueToCheck;
	// Use this for initialization
	void Awake () {


		if(SaveManager.instance.saveState.controleMode != valueToCheck){
			this.gameObject.SetActive(false);
		}
	}
}
