/*
 * Stores the picked level id in the save state, saves it and loads the Main scene; separately puts
 * the main camera on a position at once or slides it there by a coroutine over moveTime seconds.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Opens a level chosen from the 3D markers and moves the camera to a marker.
/// </summary>
public class LevelSelector3DManager : MonoBehaviour {

	public static LevelSelector3DManager instance;

	public float moveTime = 0.5f;

	void Awake () {
		instance = this;
	}

	public void clickOnLevel (int levelId) {
		SaveManager.instance.saveState.loadedLevel = levelId;
		SaveManager.instance.save();
		SceneLoader.instance.loadScene("Main");
	}

	public void moveCam (Vector3 position, bool animated) {
		// Stops a slide that is still under way, so the new target takes over from it.
		StopCoroutine("ImoveCam");
		if (animated)
			StartCoroutine("ImoveCam", position);
		else
			Camera.main.transform.position = position;
	}

	IEnumerator ImoveCam (Vector3 position) {
		Transform cam = Camera.main.transform;
		Vector3 start = cam.position;
		float dTime = 0;
		while (dTime < moveTime) {
			cam.position = Vector3.Lerp(start, position, dTime / moveTime);
			yield return null;
			dTime += Time.deltaTime;
		}
		cam.position = position;
	}
}
