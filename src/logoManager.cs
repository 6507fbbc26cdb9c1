/*
 * Plays a splash sequence in which every child Image starts hidden, then each one in turn fades
 * in, stays and fades out. A timed Invoke loads nextScene afterwards.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class logoManager : MonoBehaviour {

		public string nextScene = "Intro";

		public float animTime = 0.2f;
		public float displayTime = 1.5f;
		public float waitTime = 1f;
	
		// Use this for initialization
		void Start () {
				StartCoroutine ("IlogosDisplay");
				// The load time is fixed up front. With 3 children, displayTime 1.5, animTime 0.2
				// and waitTime 1, it is 3 × 1.9 + 2 = 7.7 s, which leaves one waitTime after the
				// last fade. Children without an Image still add to this time.
				Invoke ("launchNextScene", transform.childCount * (displayTime + 2 * animTime) + 2 * waitTime);
	
		}

		IEnumerator IlogosDisplay ()
		{
				//Switch OFF
				for (int i = 0; i < transform.childCount; i ++) {
						Image img = transform.GetChild (i).GetComponent<Image> ();
						if (img) {
								img.color = Color.clear;
						}
				}
				yield return new WaitForSeconds (waitTime);
				//Display Logo
				for (int i = 0; i < transform.childCount; i ++) {
						Image logo = transform.GetChild (i).GetComponent<Image> ();
						if (logo) {
								logo.color = Color.clear;
								float dTime = 0f;
								// Time advances by whole frames, so each fade lasts at least
								// animTime.
								while (dTime < this.animTime) {
										float percent = Mathf.Clamp01 (dTime / animTime);
										logo.color = Color.Lerp (Color.clear, Color.white, percent);
										yield return null;
										dTime += Time.deltaTime;
								}
								logo.color = Color.white;
								yield return new WaitForSeconds (displayTime);
								dTime = 0f;
								while (dTime < this.animTime) {
										float percent = Mathf.Clamp01 (dTime / animTime);
										logo.color = Color.Lerp (Color.white, Color.clear, percent);
										yield return null;
										dTime += Time.deltaTime;
								}
								logo.color = Color.clear;
				
						}
				}
		}

		public void launchNextScene ()
		{
				SceneManager.LoadScene (nextScene);
		}
}
