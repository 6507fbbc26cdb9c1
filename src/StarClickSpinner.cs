/*
 * Spins the object around its Y axis when clicked, turning spinRotation full turns in
 * timeOfSpinning seconds with an easing-out curve, then snaps back to zero rotation.
 */
using UnityEngine;
using System.Collections;

public class StarClickSpinner : MonoBehaviour
{
    public float timeOfSpinning = 1.3f;
    public float spinRotation = 9;

    private void OnMouseOver()
    {
        // Starting only at exactly zero rotation stops a second click from stacking spins partway
        // through a turn.
        if (Input.GetMouseButtonDown(0) && transform.localRotation == Quaternion.Euler(Vector3.zero))
        {
            StartCoroutine("spinStar");
        }
    }

    private IEnumerator spinStar()
    {
        float dTime = 0;

        while(dTime< timeOfSpinning)
        {
            // The fourth root front-loads the motion: halfway through, percent = 0.5^0.25 ≈ 0.84,
            // so most of the turning happens early.
            float percent = Mathf.Sqrt(Mathf.Sqrt(dTime / timeOfSpinning));
            transform.localRotation = Quaternion.Euler(new Vector3(0, 360 * spinRotation * percent, 0));
            yield return null;
            dTime += Time.deltaTime;
        }

        transform.localRotation = Quaternion.Euler(Vector3.zero);
    }
}
