using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the level buttons of the world panel and redraws them for a world.
/// </summary>
public class LevelMenuManager : MonoBehaviour {

	public static LevelMenuManager instance;

	public ButtonMenuManager[] levelButtons;

	void Awake () {
		instance = this;
	}

	public void updateButtons (Color c, int world) {
		for (int i = 0; i < levelButtons.Length; i++) {
			// A button hidden past LevelNb in one world comes back in the next one.
			levelButtons[i].gameObject.SetActive(true);
			levelButtons[i].GetComponent<Image>().color = c;
			levelButtons[i].updateButton(c, world);
		}
	}
}
