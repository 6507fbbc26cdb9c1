/*
 * On start, tints this object's UI image, text or outline with the current world's colour from
 * LevelGenerator, using the background palette when BGColor is set. The image and outline get
 * alpha 0.3, and the text stays opaque.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetColorFromLevelGenerator : MonoBehaviour
{
    public bool BGColor;
    public bool image;
    public bool text;
    public bool outline;
	// Use this for initialization
	void Start ()
    {
        Color col;
        if (BGColor)
            col = LevelGenerator.instance.worldColorBG[LevelGenerator.instance.world];
        else
            col = LevelGenerator.instance.worldColor[LevelGenerator.instance.world];
        if (image)
            GetComponent<Image>().color = new Color(col.r, col.g, col.b,0.3f);
        if (text)
            GetComponent<Text>().color = new Color(col.r, col.g, col.b, 1f);
        if (outline)
            GetComponent<Outline>().effectColor = new Color(col.r, col.g, col.b, 0.3f);

	}
}
