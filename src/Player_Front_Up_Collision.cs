using UnityEngine;

/// <summary>
/// Has no behaviour of its own; only carries these public fields.
/// </summary>
public class Player_Front_Up_Collision : MonoBehaviour
{
    public bool isFront;
    public bool isUp;
    public PlayerManager player;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
