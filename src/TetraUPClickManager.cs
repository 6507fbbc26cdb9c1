/*
 * Handles a click on one tetromino slot. It does nothing while GameManager.isBombUI is set;
 * otherwise it turns the current player into tetromino tetraID, or calls changeTetramino when the
 * player already is one.
 */
using UnityEngine;
using UnityEngine.UI;

public class TetraUPClickManager : MonoBehaviour
{
    public int tetraID;

	public void tetraUpClick()
    {
        if (GameManager.instance.isBombUI)
            return;
        if (!GameManager.instance.currentPlayer.GetComponent<PlayerManager>().isTetraminos)
        {
            GameManager.instance.transformIntoTetra(tetraID);
        }
        else
        {
            Debug.Log("tetraID: "+tetraID);
            GameManager.instance.currentPlayer.GetComponent<PlayerManager>().changeTetramino(0, tetraID);
            
        }
    }
}
