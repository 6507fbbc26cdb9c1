/*
 * Controls a placeable tetromino made of cube sprites. resetColliding checks each cube's grid cell
 * with LevelGenerator and colours the piece. setInLevel writes its cells into the level grid as
 * 100 and records them, and removeInLevel sets those recorded cells back to 0 and destroys the
 * piece. Cells come from world positions, with x shifted by -0.45 and y negated, so removeInLevel
 * relies on an earlier setInLevel having filled cubesCoord.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.PostProcessing;
public class TetranimoManager : MonoBehaviour
{
    public Transform parent;
    public Transform[] cubes;
    public Color OKcolor;//all cubes inLevelLimit and notInOtherCube
    public Color colorKO;//a cube NotInLevelLimit or InOtherCube
    public GameObject explosionParticle;
    public bool isColliding;
    public bool isPlaced;
    private Color col;
    public GameObject pivot;

    /// <summary>
    /// Holds the grid cells written by setInLevel. Awake sizes it to 4, so cubes must have no more
    /// than four entries.
    /// </summary>
    Vector3[] cubesCoord;

    Material mat;
    // Use this for initialization
    void Awake ()
    {
        isPlaced = false;
        // Cubes start as half-transparent black (alpha 128/255) with sorting order 1, above the
        // order 0 they get once placed.
        col.a = 128 / 255f;
        col.r = 0;
        col.g = 0;
        col.b = 0;
        for (int i = 0; i < cubes.Length; i++)
        {
            cubes[i].GetComponent<SpriteRenderer>().color = col;
            cubes[i].GetComponent<SpriteRenderer>().sortingOrder = 1;
        }
        // The material comes from a skinned mesh under the parent; when there is none, every mat
        // colour step is skipped.
        SkinnedMeshRenderer skinnedMeshRenderer = transform.parent.GetComponentInChildren<SkinnedMeshRenderer>();
        if (skinnedMeshRenderer != null)
            mat = skinnedMeshRenderer.material;
        cubesCoord = new Vector3[4];

    }

    /// <summary>
    /// _color is not used here: the colour comes from OKcolor or colorKO. With collisionCheck
    /// false, particles reuse whatever col already held.
    /// </summary>
    public void resetColliding(Color _color, bool collisionCheck = true, bool particles = true)
    {
        if (collisionCheck)
        {
            isColliding = false;
            if (mat != null)
                mat.color = Color.white;
            for (int i = 0; i < cubes.Length; i++)
            {
                // Example mapping: a cube at (3.5, -2.5) gives x = (int)3.05 = 3 and y = (int)2.05
                // = 2.
                if (LevelGenerator.instance.isCollisionTetra((int)(cubes[i].transform.position.x - 0.45f), (int)(-(cubes[i].transform.position.y + 0.45f))))
                {
                    isColliding = true;
                    // Colliding cubes are shown white and the rest are cleared, so only the
                    // blocked cells stay visible.
                    cubes[i].GetComponent<SpriteRenderer>().color = Color.white;
                }
                else
                    cubes[i].GetComponent<SpriteRenderer>().color = Color.clear;
            }
            if (isColliding)
                col = colorKO;
            else
                col = OKcolor;
        }
        if(particles)
        {
            for (int i = 0; i < cubes.Length; i++)
            {
                GameObject particle = Instantiate(explosionParticle, cubes[i].transform.position, Quaternion.identity);
                particle.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                particle.GetComponent<ParticleSystem>().startColor = col;
                // Each particle object is destroyed two seconds after spawning.
                Destroy(particle, 2);
            }
        }
    }

    public void removeInLevel()
    {
        for (int i = 0; i < cubes.Length; i++)
        {
            // Clears the cells stored at placement rather than the current positions, so the
            // recorded cells are cleared even if the piece has moved since.
            LevelGenerator.instance.setValue((int)cubesCoord[i].x, (int)cubesCoord[i].y, 0);

            GameObject particle = Instantiate(explosionParticle, cubes[i].transform.position, Quaternion.identity);
            particle.GetComponent<ParticleSystem>().startColor = colorKO;
            Destroy(particle, 2);
        }
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Here _color does tint the mesh material, while particles use col from the last
    /// resetColliding.
    /// </summary>
    public void setInLevel(Color _color)
    {
        if (mat != null)
            mat.color = _color;
        for (int i = 0; i < cubes.Length; i++)
        {
            cubes[i].GetComponent<SpriteRenderer>().color = Color.clear;
            cubes[i].GetComponent<SpriteRenderer>().sortingOrder = 0;
            // Writes 100 into the grid cell; removeInLevel later sets the same recorded cell back
            // to 0.
            LevelGenerator.instance.setValue((int)(cubes[i].transform.position.x - 0.45f), (int)(-(cubes[i].transform.position.y + 0.45f)), 100);
            cubesCoord[i].x = (int)(cubes[i].transform.position.x - 0.45f);
            cubesCoord[i].y = (int)(-(cubes[i].transform.position.y + 0.45f));
            pivot.SetActive(false);

            GameObject particle = Instantiate(explosionParticle, cubes[i].transform.position, Quaternion.identity);
            particle.GetComponent<ParticleSystem>().startColor = col;
            Destroy(particle, 2);
        }
    }

}
