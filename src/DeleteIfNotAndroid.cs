using UnityEngine;

public class DeleteIfNotAndroid : MonoBehaviour {


	// Use this for initialization
	void Start () {

	}

}
