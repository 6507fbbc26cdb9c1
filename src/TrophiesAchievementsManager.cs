/*
 * Marks a trophy as earned in the save state and shows a short pop-up with its translated title
 * and icon. The trophy is recorded at once, then a coroutine waits until no other pop-up is
 * showing, so several unlocks queue and appear one after another.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;

public class TrophiesAchievementsManager : MonoBehaviour
{

		public static TrophiesAchievementsManager instance;
		public GameObject trophiesAchievementsUI;
		public Text trophiesAchievementsText;
		public Image trophiesAchievementsImage;
		public Sprite[] trophiesAchievementsSprites;
		public bool[] trophiesAchievementsAvailablePS4;
		public bool[] trophiesAchievementsAvailableX1;
		public bool[] trophiesAchievementsAvailableSteam;
		public bool[] trophiesAchievementsAvailableMobile;
		public bool[] trophiesAchievementsAvailable;
		private bool isDisplayingTrophiesAchievements;

		void Awake(){
				instance = this;
				// The mobile availability flags are the ones used.
				trophiesAchievementsAvailable = trophiesAchievementsAvailableMobile;
				isDisplayingTrophiesAchievements = false;
		}

		void Update ()
		{
		
		}

		public void unlockTrophiesAchievements (int id)
		{
				// In demo mode nothing is recorded or shown.
				if (SaveManager.instance.demo)
						return;
				// id must be valid in the availability, saved-state and sprite arrays. An
				// already-earned trophy is ignored, so repeat unlocks show nothing.
				if (trophiesAchievementsAvailable [id] && !SaveManager.instance.saveState.trophiesAchievements [id]) {
						SaveManager.instance.saveState.trophiesAchievements [id] = true;
						StartCoroutine (iDisplayingTrophiesAchievements (id));
				}
		}

		IEnumerator iDisplayingTrophiesAchievements (int id)
		{
				// The do-while always yields at least one frame before it checks the flag.
				do {
						yield return null;
				} while (isDisplayingTrophiesAchievements);
				isDisplayingTrophiesAchievements = true;
				trophiesAchievementsText.text = TranslationContent.instance.getTranslation (id+110);
				trophiesAchievementsImage.overrideSprite = trophiesAchievementsSprites [id];
				trophiesAchievementsUI.SetActive (true);
				yield return new WaitForSeconds (2.7f);
				trophiesAchievementsUI.SetActive (false);
				// The 0.3 s gap after hiding keeps queued pop-ups visibly apart, so each pop-up
				// takes 3 s in all.
				yield return new WaitForSeconds (0.3f);
				isDisplayingTrophiesAchievements = false;

		}
}
