using UnityEngine;
using UnityEngine.UI;
using System.Collections;


/// <summary>
/// Starts at the Exit at 40° FOV, waits waitingTime, zooms back to the scene FOV, then follows the
/// current player.
/// </summary>
public class CameraManager : MonoBehaviour {

	public bool showFPS;
	public float cameraFollowSpeed;
	public float decallagePosY = 1f;
	public float waitingTime;
	public float rotationX;
	public float rotationLimitZ;

	public GameObject borderLeft, borderRight;

	private bool waiting;
	private Transform exit;

	//set size
	private bool isChangingSize;


	private Vector3 virtualPosition;


	//fps
	private float fieldOfView;

	public Text fpsText;
	private float fps;

	// Use this for initialization
	void Start () {
		
		//get exit position for first position.
		exit = GameObject.FindGameObjectWithTag("Exit").GetComponent<Transform>();

		if(exit != null){
			this.transform.position = new Vector3(exit.position.x,exit.position.y,transform.position.z);	
		}
		// virtualPosition tracks the player without clamping and only drives the yaw.
		virtualPosition = this.transform.position;


		//camera animation before level
		waiting = true;
		isChangingSize = false;
		// Keeps the scene's FOV so cameraStay can zoom back to it.
		fieldOfView = Camera.main.fieldOfView;
		Camera.main.fieldOfView = 40;
		StartCoroutine("cameraStay");

		//fps display
		fpsText.text = string.Empty;
		if(showFPS){
			StartCoroutine("UpdateFps");	
		}
	}


	//debug : to see fps
	IEnumerator UpdateFps(){
		while(true){
			fps = 1 / Time.deltaTime;
			fpsText.text = "FPS : " + fps;
			yield return new WaitForSeconds(.5f);
		}


	}



	IEnumerator cameraStay(){

		//hey, wait a little bit
		float dTime = 0;
		while(dTime < waitingTime){
			yield return null;
			dTime += Time.deltaTime;
		}

		waiting = false;

		// A 0.7 s tween from 40 back to the stored FOV.
		StartCoroutine(IchangeCameraSize(fieldOfView,0.7f));
	}

	// Update is called once per frame
	void Update () {

		// No following while waiting or without a player. The yaw below still updates every frame.
		if (GameManager.instance.currentPlayer != null && !waiting) {

			Vector3 tmp = GameManager.instance.currentPlayer.transform.position;



			//do the linear interpolation for "virtual" position
			virtualPosition.x = Mathf.Lerp(virtualPosition.x,tmp.x,cameraFollowSpeed * Time.deltaTime);

			virtualPosition.y = Mathf.Lerp(virtualPosition.y,tmp.y + decallagePosY,cameraFollowSpeed * Time.deltaTime);
			virtualPosition.z = transform.position.z;

			//tmp is just for use of clamp to get the real position
			tmp = new Vector3(Mathf.Clamp(tmp.x,6f,LevelGenerator.instance.length - 6),tmp.y,tmp.z);



			// A height of 9 gives a y range of -5.5 to -1.5. A height of 5 pins y at -1.5.
			float minHeight = -1.5f - (LevelGenerator.instance.height - 5);
			float readY = Mathf.Clamp(tmp.y + decallagePosY,minHeight,-1.5f);
			transform.position = new Vector3(Mathf.Lerp(transform.position.x,tmp.x,cameraFollowSpeed * Time.deltaTime), 
				Mathf.Lerp(transform.position.y,readY,cameraFollowSpeed * Time.deltaTime), transform.position.z);
		}


		// x of 0 turns the camera to -rotationLimitZ and x equal to length turns it to
		// +rotationLimitZ. Lerp clamps beyond both ends.
		float x = (virtualPosition.x/LevelGenerator.instance.length);
		float y = 360 + Mathf.Lerp(-rotationLimitZ,rotationLimitZ,x);
		transform.rotation = Quaternion.Euler(rotationX,y,transform.localRotation.eulerAngles.z);


	
	
	}




	/// <summary>
	/// Linear FOV tween over timeOfMovment seconds, snapped to newSize at the end.
	/// </summary>
	IEnumerator IchangeCameraSize(float newSize,float timeOfMovment){
		isChangingSize = true;//little horror code for ensure zoominout doesnt erase new parameter 
		//but this not erase all old Coroutinegenerated for zoominout.........
		float size = Camera.main.fieldOfView;

		float dTime = 0;
		while (dTime < timeOfMovment) {
			float percent = dTime / timeOfMovment;
			// The result is discarded; percent stays below 1 because the loop ends first.
			Mathf.Clamp01(percent);

			float tmpSize = size + (newSize - size) * percent;
			Camera.main.fieldOfView = tmpSize;

			yield return null;
			dTime += Time.deltaTime;
		}

		Camera.main.fieldOfView = newSize;
		isChangingSize = false;

		yield break;

	}


	public void changeCameraZoomInOut(float zoom,float t){
		StartCoroutine(IchangeCameraZoomInOut(zoom,t));
	}

	//zoom produce a zoomOut then a zoomIn.    t = time for 1 way
	IEnumerator IchangeCameraZoomInOut(float newSize,float timeOfMovment){
		float size = Camera.main.fieldOfView;
		float dTime = 0;
		while (dTime < timeOfMovment) {
			// percent runs from 0 to 2. p rises to 1 at 1, then falls back to 0 near 2.
			float percent = dTime / timeOfMovment * 2; //need to multiply by 2 cause doesnt go to 1
			float p;
			if(percent <= 1f){
				p = percent;
			}else{
				p = 2f - percent;
			}


			//formule = size + le pourcentage entre les deux * le pourcentage du temps (de 1 à 0 à 1)
			Camera.main.fieldOfView = size + (newSize - size) * (p);


			yield return null;
			dTime += Time.deltaTime;
		}

		Camera.main.fieldOfView = size;

	
	}




}
