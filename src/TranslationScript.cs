/*
 * At Start, fills the attached UI Text with the string for translationIndex in the saved language.
 */
using UnityEngine;

public class TranslationScript : MonoBehaviour {

	public int translationIndex;

	void Start () {
	
		GetComponent<UnityEngine.UI.Text> ().text = TranslationContent.instance.getTranslation (translationIndex);
	
	}

}
