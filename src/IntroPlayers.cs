/*
 * Spawns playerNb random player prefabs on distinct z lanes and drives each one with its own Imove
 * coroutine. Each player walks, wakes, jumps and runs, then spins and shrinks into the portal,
 * where it is destroyed. Lanes come from the 30 integers -15 to 14, so playerNb must not exceed
 * 30. The index n only staggers the final portal leg.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class IntroPlayers : MonoBehaviour {

	public GameObject[] playersPF;
	public int playerNb = 1;

	GameObject[] players;

	public AnimationCurve curve;
	public AnimationCurve sizeCurve;
	public Transform portal;



	// Use this for initialization
	void Start () {

		List<int> numpos = new List<int>();
		for(int i = -15; i < 15; i ++){
			numpos.Add (i);
		}

		players = new GameObject[playerNb];
		for(int i = 0; i < playerNb; i ++){

			int rand = numpos[ Random.Range(0, numpos.Count)  ];
			// Removing the drawn value keeps each lane unique.
			numpos.Remove (rand);

			Vector3 posRand = new Vector3 ( 0,  .5f  , rand);


			// A prefab is chosen independently for each player, so prefabs can repeat, and each
			// player is parented to this object.
			players[i] = Instantiate (playersPF [ Random.Range(0,  playersPF.Length )  ] , posRand, Quaternion.identity, transform);
		}


		int k = 0;
		foreach(GameObject p in players){
			StartCoroutine (Imove (p, k));
			k++;
		}
	}


	IEnumerator Imove(GameObject p , int n){

		p.GetComponentInChildren<Animation> ().Stop ();
		p.GetComponentInChildren<Animation> ().Play ("Tetra_Marche2");

		Vector3 startPosition = p.transform.position;
		// Random.Range(-1, 1) on ints gives -1 or 0, and Mathf.Sign(0) is 1, so the sign is -1 or
		// +1 with equal chance. The distance is 7 to 7.5 units.
		float dist = Mathf.Sign ( Random.Range(-1, 1)) * Random.Range (7f, 7.5f);
		// Walking toward -z starts at x 0.75 facing +90°. Walking toward +z starts at x 1.5 half
		// the time, otherwise at the spawn x of 0, facing -90°.
		if(dist < 0){
			startPosition.x = 0.75f;
			p.transform.localRotation = Quaternion.Euler(new Vector3( 0, 90, 0));
		}else{
			if(Random.Range(0f, 1f) > 0.5f){
				startPosition.x = 1.5f;
			}
			p.transform.localRotation = Quaternion.Euler(new Vector3( 0, -90, 0));
		}
 
		Vector3 endPosition = startPosition;
		endPosition.z += dist;

		float dTime = 0;
		float t = 5.16f;
	
		dTime += Time.deltaTime;
		while(dTime < t){
	
			float percent = dTime/t;
			Mathf.Clamp01(percent);
	
			p.transform.position = Vector3.Lerp(startPosition, endPosition, percent  );
	
			yield return null;
			dTime += Time.deltaTime;
		}
		p.transform.position = endPosition;


		p.GetComponentInChildren<Animation> ().Play ("Tetra_Reveille");
		// The wake clip gets 0.733 s and the jump clip gets 1 s before the next clip replaces it.
		yield return new WaitForSeconds (0.733f);
		p.transform.localRotation = Quaternion.Euler(new Vector3( 0, 0, 0));
		p.GetComponentInChildren<Animation> ().Play ("Tetra_Saut");
		yield return new WaitForSeconds (1);
		p.GetComponentInChildren<Animation> ().Play ("Tetra_Court");


		startPosition = p.transform.position;
		endPosition = startPosition;
		// Uses the same sign trick, and the run covers 10 to 20 units along z, eased by curve.
		dist = Mathf.Sign ( Random.Range(-1, 1)) * Random.Range (10, 20f); 
		endPosition.z += dist;
		if(dist < 0){

			p.transform.localRotation = Quaternion.Euler(new Vector3( 0, 90, 0));
		}else{
			
			p.transform.localRotation = Quaternion.Euler(new Vector3( 0, -90, 0));
		}

		dTime = 0;
		t = 5;

		dTime += Time.deltaTime;
		while(dTime < t){

			float percent = dTime/t;
			percent = curve.Evaluate(percent);
			Mathf.Clamp01(percent);

			p.transform.position = Vector3.Lerp(startPosition, endPosition, percent  );

			yield return null;
			dTime += Time.deltaTime;
		}
		p.transform.position = endPosition;



		// Player n waits 4/playerNb*n s, so with 4 players they leave at 0, 1, 2 and 3 s.
		yield return new WaitForSeconds (4f/playerNb * n); 
		
		startPosition = p.transform.position;
		endPosition = portal.position;

		dTime = 0;
		t = Random.Range (2f, 3f);
		float rotation = Random.Range(360f, 720f);
	
		dTime += Time.deltaTime;
		while(dTime < t){
	
			float percent = dTime/t;
			Mathf.Clamp01(percent);
			// Spins about local z at 360 to 720 degrees per second while moving and scaling.
			p.transform.Rotate(0,0, rotation*Time.deltaTime);

			p.transform.position = Vector3.Lerp(startPosition, endPosition, percent  );
			// sizeCurve sets a uniform scale from the linear percent, and the player is destroyed
			// without a final snap to the portal.
			p.transform.localScale = new Vector3(sizeCurve.Evaluate(percent), sizeCurve.Evaluate(percent), sizeCurve.Evaluate(percent));
	
			yield return null;
			dTime += Time.deltaTime;
		}

		Destroy (p);
	}

}
