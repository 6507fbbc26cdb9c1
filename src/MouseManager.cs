using UnityEngine;

/// <summary>
/// Left clicks cast a ray up to 100 units from the main camera and select the PlayerManager that
/// was hit, if any.
/// </summary>
public class MouseManager : MonoBehaviour {


	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {

        if (Input.GetMouseButtonDown(0))//si clic gauche 
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);//lance un rayon depuis le curseur
            RaycastHit hit;

            if (Physics.Raycast(ray, out hit, 100))//si le rayon touche un objet
            {
                if (hit.transform != null)
                {
                    Debug.Log(hit.transform.gameObject.name);
                    PlayerManager player = hit.transform.GetComponent<PlayerManager>();
                    if(player != null)
                    {
                        player.selectThisPlayer();
                    }
                }
            }
        }
    }
}
