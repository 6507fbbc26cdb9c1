/*
 * Opens and closes the intro portal on a fixed schedule. It starts hidden with its particles
 * stopped, and at 7.5 s it grows from scale 0 to 1 over 1 s and starts the particles. 10.5 s later
 * it stops them, then shrinks over 1 s and deactivates.
 */
using UnityEngine;
using System.Collections;

public class IntroPortal : MonoBehaviour {

	public GameObject[] particules;
	public GameObject portal;
	// Use this for initialization
	void Start () {
		foreach(GameObject g in particules){
			// Each entry needs a ParticleSystem in its children.
			g.GetComponentInChildren<ParticleSystem> ().Stop ();
		}
		portal.SetActive (false);
		StartCoroutine ("Iportal");
	}

	IEnumerator Iportal(){
		yield return new WaitForSeconds (7.5f);
		portal.SetActive (true);

		float dTime = 0;
		float timeOfMovment = 1f;
		while(dTime < timeOfMovment){

			float percent = dTime/timeOfMovment;
			Mathf.Clamp01(percent);
			float scaleNew = percent;
			portal.transform.localScale = Vector3.one * scaleNew;


			yield return null;
			dTime += Time.deltaTime;
		}
		portal.transform.localScale = Vector3.one;

		foreach(GameObject g in particules){
			g.GetComponentInChildren<ParticleSystem> ().Play ();
		}

		// 11.5 - 1 = 10.5 s at full size with the particles running.
		yield return new WaitForSeconds (11.5f - 1);

		foreach(GameObject g in particules){
			g.GetComponentInChildren<ParticleSystem> ().Stop ();
		}

		dTime = 0;
		timeOfMovment = 1f;
		while(dTime < timeOfMovment){

			float percent = dTime/timeOfMovment;
			Mathf.Clamp01(percent);
			float scaleNew = 1-percent;
			portal.transform.localScale = Vector3.one * scaleNew;


			yield return null;
			dTime += Time.deltaTime;
		}


		portal.SetActive (false);
	}

}
