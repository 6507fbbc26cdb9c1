/*
 * Starting at 5 s, restarts Tetra_Passe on every tree nine times at half-second intervals. Then it
 * plays Wind for 10 s and finally WindEnd.
 */
using UnityEngine;
using System.Collections;

public class IntroTrees : MonoBehaviour {

	public Animation[] trees;

	// Use this for initialization
	void Start () {
		StartCoroutine ("ImoveTrees"); 
	}

	IEnumerator ImoveTrees(){
		yield return new WaitForSeconds (5);

		for(int i = 0; i < 9; i ++){

			foreach(Animation a in trees){
				// Stop before Play restarts the clip from its beginning on each pass.
				a.Stop();
				a.Play ("Tetra_Passe");
			}
			yield return new WaitForSeconds (1f/2);

		}

		foreach(Animation a in trees){
			a.Stop();
			a.Play ("Wind");
		}

		yield return new WaitForSeconds (10);
		foreach(Animation a in trees){
			a.Stop();
			a.Play ("WindEnd");
		}
	}

}
