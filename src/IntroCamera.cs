/*
 * Flies the main camera through the intro along the points array while a second coroutine rewrites
 * its height. ImoveCam runs 0→1 in 2 s, 1→2 in 3 s, holds 4 s, then 2→3 in 5.2 s and 3→4 in 4.5 s.
 * It eases three legs with curves 0 to 2 and snaps to each target after its loop. IshakeCam starts
 * at 5 s, as the second leg ends, and overrides y for 6 s, overlapping the hold and the third leg.
 */
using UnityEngine;
using System.Collections;

public class IntroCamera : MonoBehaviour {

	public Transform[] points;
	public AnimationCurve[] curves;

	// Use this for initialization
	void Start () {
		// Needs at least five points and five curves, since both coroutines read index 4.
		Camera.main.transform.position = points [0].position;
		StartCoroutine ("ImoveCam");
		StartCoroutine ("IshakeCam");
	}

	IEnumerator IshakeCam(){
		yield return new WaitForSeconds (5);


		float dTime = 0;
		float t = 6;


		dTime += Time.deltaTime;
		while(dTime < t){

			float percent = dTime/t;

			// Evaluated at times 0 to 10 across the shake, so curve 3's keys span that range while
			// curve 4 uses 0 to 1.
			float percent2 = curves[3].Evaluate(percent*10);
			Mathf.Clamp01(percent2);

			percent = curves[4].Evaluate(percent);

			// Example: with curve 4 at 0.5 and curve 3 at 0, y = 1 - 1 + 0 = 0.
			float y =  1 +  (-0.5f / percent) +   percent2/percent;

			Camera.main.transform.position = new Vector3(Camera.main.transform.position.x, y  , Camera.main.transform.position.z);
			

			yield return null;
			dTime += Time.deltaTime;
		}

		Camera.main.transform.position = points [2].position;
	}

	IEnumerator ImoveCam(){

		float dTime = 0;
		float t = 2;

		dTime += Time.deltaTime;
		while(dTime < t){

			float percent = dTime/t;
			percent = curves[0].Evaluate(percent);
			Mathf.Clamp01(percent);

			Camera.main.transform.position = Vector3.Lerp(points[0].position, points[1].position, percent  );

			yield return null;
			dTime += Time.deltaTime;
		}

		// The snap covers the last frame, where dTime passes t before percent reaches 1.
		Camera.main.transform.position = points [1].position;

		dTime = 0;
		t = 3;

		dTime += Time.deltaTime;
		while(dTime < t){

			float percent = dTime/t;
			percent = curves[1].Evaluate(percent);
			Mathf.Clamp01(percent);

			Camera.main.transform.position = Vector3.Lerp(points[1].position, points[2].position, percent  );

			yield return null;
			dTime += Time.deltaTime;
	
		}
		Camera.main.transform.position = points [2].position;


		// Holds on points[2] for 4 s while the shake is running.
		yield return new WaitForSeconds (4);

		dTime = 0;
		t = 5.2f;

		dTime += Time.deltaTime;
		// This leg applies no curve, so the motion is linear.
		while(dTime < t){

			float percent = dTime/t;
			Mathf.Clamp01(percent);

			Camera.main.transform.position = Vector3.Lerp(points[2].position, points[3].position, percent  );

			yield return null;
			dTime += Time.deltaTime;

		}
		Camera.main.transform.position = points [3].position;



		dTime = 0;
		t = 4.5f;

		dTime += Time.deltaTime;
		while(dTime < t){

			float percent = dTime/t;
			percent = curves[2].Evaluate(percent);

			Camera.main.transform.position = Vector3.Lerp(points[3].position, points[4].position, percent  );

			yield return null;
			dTime += Time.deltaTime;

		}
		Camera.main.transform.position = points [4].position;
	}
}
