/*
 * Plays a hint as a repeating slideshow of the child Images, skipping child 0. One image is shown
 * at a time for displayTime, with a pause of waitTime between rounds. removeExplications ends the
 * loop and hides the object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class ExplicationsScript : MonoBehaviour {

	private bool doAnim;
	public float displayTime = 0.5f;
	public float waitTime = 0.5f;
	private Color clearCol = new Color(1f,1f,1f,0f);

	// Use this for initialization
	void Start () {
		activate();
	}

	public void activate(){
		doAnim = true;
		StartCoroutine("IExplicationsDisplay");
	}

	IEnumerator IExplicationsDisplay(){
		Image explication = null;		
		for(int i = 1;i < transform.childCount ;i++){
			
			explication = transform.GetChild(i).GetComponent<Image>();
			// Hides every image after the first one handled, index 1, before the slideshow starts.
			if(explication && i > 1){
				explication.color = clearCol;
			}
		}

		do {
			for (int i = 1;i < transform.childCount;i++){
				explication = transform.GetChild(i).GetComponent<Image>();
				if(explication){
					explication.color = Color.white;
					yield return new WaitForSeconds(displayTime);
					// The last child stays visible through the waitTime pause and is cleared only
					// after it.
					if(i<transform.childCount-1 )
						explication.color = clearCol;
				}
			}
			yield return new WaitForSeconds(waitTime);
			if(explication)
				explication.color = clearCol;
		} while(doAnim);
	
	}

	public void removeExplications(){					
		doAnim = false;
		// Deactivating the object also stops its running coroutine. activate sets doAnim again and
		// restarts the loop.
		this.gameObject.SetActive(false);
	
	}

}
