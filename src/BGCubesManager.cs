/*
 * Builds a row of background cubes once in Start, then keeps animating their heights and yaw.
 * Update picks a new target height for every cube whenever the shared moving flag is clear, and
 * starts one moveCoroutine per cube. Each coroutine sets that flag while it runs and clears it
 * when it ends.
 */
using UnityEngine;
using System.Collections;

public class BGCubesManager : MonoBehaviour {

	public static BGCubesManager instance;

	public int startCoordX;
	public int endCoordX;
	public GameObject BGCube;

	private GameObject[] BGCubes;

	public float timeOfMovment = 0.5f;
	bool moving;
	// Use this for initialization
	void Start () {
		instance = this;
		// One slot per integer coordinate from startCoordX up to but excluding endCoordX, so 0 to
		// 10 gives ten cubes, indexed by tmp.
		BGCubes = new GameObject[endCoordX - startCoordX];
		int tmp=0;
		float height = Random.Range(20f,25f);
		for (int i = startCoordX; i < endCoordX; i++) {
			// Raises the cube by half its height above -25, the same offset moveCoroutine
			// recomputes as the scale changes.
			Vector3 tmpPos = new Vector3(i*2.5f,-25f + height / 2,Random.Range(6f,8f));
			Quaternion tmpRot = Quaternion.Euler(0f,Random.Range(0f,360f),0f);


			BGCubes[tmp] = Instantiate(BGCube,tmpPos,tmpRot);
			BGCubes[tmp].transform.SetParent(this.transform);
			BGCubes[tmp].transform.localScale = new Vector3(BGCubes[tmp].transform.localScale.x,height,BGCubes[tmp].transform.localScale.z);
			tmp++;
			height += Random.Range(-1f,1f);
		}
		moving = false;
	}

	public void changeSize(){
			
	}

	public void Update(){
		if(moving)return;
		int tmp = 0;
		float y = Mathf.Clamp(BGCubes[0].transform.localScale.y,7f,12f);
		for (int i = startCoordX; i < endCoordX; i++) {
			y += Random.Range(-1f,2f);
			// Each step adds a random -1 to 2 and averages with the cube's own height. For
			// example, 12 plus 1.5 with a height of 21 gives 17.25, then clamps to the range 15 to
			// 99.
			y = (y + BGCubes[tmp].transform.localScale.y)/2;
			y = Mathf.Clamp(y,15,99);
			StartCoroutine(moveCoroutine(tmp,y));

			tmp++;

		}	
	}

	IEnumerator moveCoroutine(int j,float y){
		moving = true;
		float dTime = 0;
		float oldY = BGCubes[j].transform.localScale.y;

		Quaternion rot = BGCubes[j].transform.rotation;
		Vector3 rotEuler = rot.eulerAngles;
		float oldRotY = rotEuler.y;

		while (dTime < timeOfMovment) {
			float percent = dTime / timeOfMovment;
			Mathf.Clamp01(percent);
			BGCubes[j].transform.localScale = new Vector3(BGCubes[j].transform.localScale.x,Mathf.Lerp(oldY,y,percent),BGCubes[j].transform.localScale.z);

			Vector3 pos = BGCubes[j].transform.position;
			pos.y = -25f + Mathf.Lerp(oldY,y,percent) / 2f;
			BGCubes[j].transform.position = pos;

			// The yaw turns by as many degrees as the target height, so a target of 20 turns the
			// cube 20 degrees over the movement.
			rotEuler.y = Mathf.Lerp(oldRotY,oldRotY + y,percent);
			rot = Quaternion.Euler(rotEuler);
			BGCubes[j].transform.rotation = rot;
		
			yield return 0.1f;
			dTime += Time.deltaTime;
		}

		// Snaps to the exact target, because the loop exits before percent reaches 1.
		BGCubes[j].transform.localScale = new Vector3(BGCubes[j].transform.localScale.x,y,BGCubes[j].transform.localScale.z);
		moving = false;
		yield break;
	}
		
}
