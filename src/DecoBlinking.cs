/*
 * Makes a decoration sprite fade out and back in by its alpha. About three in ten instances start
 * a blinking loop after 3 to 10 seconds. A click swaps the sprite for a random one from
 * decoSprites while it is faded out.
 */
using UnityEngine;
using System.Collections;

public class DecoBlinking : MonoBehaviour {

	public float timeOfBlinking = 0.15f;

	Color blinkColor,defaultColor;
	SpriteRenderer sp;

	public Sprite[] decoSprites;
	// Use this for initialization
	void Start () {
		sp = GetComponent<SpriteRenderer>();
		defaultColor = sp.color;
		blinkColor = new Color(defaultColor.r,defaultColor.g,defaultColor.b,0f);
		// The integer range excludes 10, so only 7, 8 and 9 pass: a 30% chance.
		if(Random.Range(0,10) > 6)
			Invoke("blink",Random.Range(3f,10f));
	

	}

	void blink(){
		StartCoroutine("Iblink");
	}


	IEnumerator Iblink(){
		while(true){
			float dTime = 0;

			//blink to transparent
			while(dTime < timeOfBlinking){

				float percent = dTime/timeOfBlinking;
				// Squaring percent makes the fade start slowly and speed up.
				sp.color = Color.Lerp(defaultColor,blinkColor,Mathf.Clamp01(percent*percent));

				yield return null;
				dTime += Time.deltaTime;
			}
			// Counting dTime back down from the full time replays the same curve in reverse for
			// the fade-in.
			dTime = timeOfBlinking; //reset dtime
			sp.color = blinkColor;
			yield return new WaitForSeconds(Random.Range(0f,0.5f));

			//blink to default
			while(dTime > 0){

				float percent = dTime/timeOfBlinking;
				sp.color = Color.Lerp(defaultColor,blinkColor,Mathf.Clamp01(percent*percent));

				yield return null;
				dTime -= Time.deltaTime;
			}
			sp.color = defaultColor;
			// Waits 5 to 10 seconds before the next blink.
			yield return new WaitForSeconds(Random.Range(5f,10f)); //wait 5 to 10 sec
		}
	}




	void OnMouseOver(){
      if(Input.GetMouseButtonDown(0)){
			StartCoroutine("changeDeco");
			Debug.Log("changeDeco");
		}
	}

	IEnumerator changeDeco(){

		//decolor 
		float dTime = 0;
		while(dTime < timeOfBlinking){

			float percent = dTime/timeOfBlinking;
			sp.color = Color.Lerp(defaultColor,blinkColor,percent*percent);

			yield return null;
			dTime += Time.deltaTime;
		}


		//reset color
		dTime = timeOfBlinking; //reset dtime
		sp.color = blinkColor;

		//set sprite
		GetComponent<SpriteRenderer>().sprite = decoSprites[Random.Range(0,decoSprites.Length)];

		yield return new WaitForSeconds(Random.Range(0f,0.1f));

		//recolor
		while(dTime > 0){

			float percent = dTime/timeOfBlinking;
			sp.color = Color.Lerp(defaultColor,blinkColor,percent*percent);

			yield return null;
			dTime -= Time.deltaTime;
		}
		sp.color = defaultColor;

	}

}
