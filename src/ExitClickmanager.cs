/*
 * Forwards a left click on this object's collider to exitManager.playerSelectById.
 */
using UnityEngine;

public class ExitClickmanager : MonoBehaviour {

	public exitManager EM;
	void OnMouseOver(){
		if(Input.GetMouseButtonDown(0)){
			EM.playerSelectById();
		}
	}

}
