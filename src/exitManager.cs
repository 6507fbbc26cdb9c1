/*
 * Runs a level's exit portal: its color key, which players it lets through, and its looping
 * particle and texture animation. setColor either hides the goal for id 0 or tints the cube and
 * stores the id a player must match. When an accepted player enters, OnTriggerEnter2D ends the
 * level through GameManager. isAnimated stops startPortal from launching a second scrolling
 * coroutine.
 */
using UnityEngine;
using System.Collections;

public class exitManager : MonoBehaviour {

	public static exitManager instance;
	public GameObject goal;
	public GameObject cube;
	public Color[] col;
	public int uniqueID;
	private Coroutine routine;
	private bool isAnimated;
	
	void Awake(){
		instance=this;
		stopPortal();
		GetComponentInChildren<Animation>().Play();
	}
	
	public void setColor(int id){
		if(id==0){
			goal.SetActive(false);
			return;
		}
		// Here col is the color array; in OnTriggerEnter2D the parameter of the same name hides
		// it.
		cube.GetComponent<SpriteRenderer>().color=col[id]; 
		uniqueID=id;
	}
	
	public void OnTriggerEnter2D(Collider2D col){
		if(col.gameObject.tag=="Player"){
			// A uniqueID of 0, its default, admits any player.
			if(uniqueID==0 || col.GetComponent<PlayerManager>().uniqueTypeID==uniqueID){
				GetComponent<BoxCollider2D>().isTrigger=false;
				col.isTrigger=true;
				GameManager.instance.Win(transform);
			}
		}
	}

	//only if used off the OnTrigger...
	public void playerSelectById(){
		GameManager.instance.nextPlayerById(uniqueID);
	}

	public void stopPortal(){
		GetComponentInChildren<ParticleSystem>().Stop ();
		if (routine != null) {
						StopCoroutine (routine);
				}
		isAnimated = false;
	}
	
	public void startPortal(){
		if (!isAnimated) {
						GetComponentInChildren<ParticleSystem>().Play ();
						routine = StartCoroutine (movePortal (GetComponentInChildren<SkinnedMeshRenderer>().material));
				}
	}
	
	IEnumerator movePortal(Material mat){
				isAnimated = true;
				Vector2 offset = mat.mainTextureOffset;
		while(true){
			// Scrolls the texture by one unit per second until stopPortal stops the coroutine.
			offset.y += Time.deltaTime;
			mat.mainTextureOffset = offset;
			yield return null;
		}
	}
}
