/*
 * Uploads the player's score to an online leaderboard over HTTP and parses downloaded boards into
 * Highscore records. uploadHighscores sends stats[0] from the save state. The upload is started
 * only while a MenuManager exists, because it reads the level count from it. Each entry is keyed
 * by the saved random id, and its name field packs progress and the player name separated by
 * semicolons.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public struct Highscore {
		public string username;
		public int score;
		public int rank;

		public Highscore (string _username, int _score, int _rank)
		{
				username = _username;
				score = _score;
				rank = _rank;

		}
}

public class UpDlScoresManager : MonoBehaviour
{
		public static UpDlScoresManager instance;
		const string webURL = "http://dreamlo.com/lb/";
		Highscore[] highscoresList;

		string publicCode = "YOUR_DREAMLO_PUBLIC_CODE";
		string privateCode = "YOUR_DREAMLO_PRIVATE_CODE";

		void Awake ()
		{
				instance = this;

		}

		public void uploadHighscores ()
		{
				AddNewHighscore (SaveManager.instance.saveState.stats [0], privateCode);
		}

		//Coroutine use for refresh
		IEnumerator RefreshHighscores (string publicCode)
		{
				// StopCoroutine with a name stops only coroutines started by name, so both
				// downloads use the string overload. This keeps at most one of each running.
				StopCoroutine ("DownloadHighscores");
				StartCoroutine ("DownloadHighscores", publicCode);
				StopCoroutine ("DownloadPlayerHighscore");
				StartCoroutine ("DownloadPlayerHighscore", publicCode);
				yield return null;
		}
		//Download all Scores
		IEnumerator DownloadHighscores (string publicCode)
		{
				
				WWW www = new WWW (webURL + publicCode + "/pipe/10");
				yield return www;

				if (string.IsNullOrEmpty (www.error)) {
						FormatHighscores (publicCode, www.text);
				} else {
						print ("Error Downloading: " + www.error);
				}
		}
		//formatage donnéesScores
		void FormatHighscores (string publicCode, string textStream)
		{
				// Empty lines are dropped. Each remaining line needs at least six '|' fields, with
				// fields 1 and 5 numeric; otherwise indexing or int.Parse throws and the list
				// stays partly filled.
				string[] entries = textStream.Split (new char[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
				highscoresList = new Highscore[entries.Length];

				for (int i = 0; i < entries.Length; i ++) {
						string[] entryInfo = entries [i].Split (new char[] { '|' });
						string username = entryInfo [3];
						int score = int.Parse (entryInfo [1]);
						// Field 5 plus one becomes the rank, so a 0 there is stored as rank 1.
						int rank = int.Parse (entryInfo [5]) + 1;
						highscoresList [i] = new Highscore (username, score, rank);
				}
		}

		//Download my Score
		IEnumerator DownloadPlayerHighscore (string publicCode)
		{

				// Fetches the player's own entry by the same random id used as its key on upload.
				string playerID = SaveManager.instance.saveState.randomId;
				WWW www = new WWW (webURL + publicCode + "/pipe-get/" + playerID);
				yield return www;

				if (string.IsNullOrEmpty (www.error)) {
						FormatHighscores (publicCode, www.text);
				} else {
						print ("Error Downloading: " + www.error);
				}
		}
		//FormatHighscore
		void FormatPlayerHighscore (string publicCode, string textStream)
		{
				string[] entries = textStream.Split (new char[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
				highscoresList = new Highscore[entries.Length];

				for (int i = 0; i < entries.Length; i ++) {
						string[] entryInfo = entries [i].Split (new char[] { '|' });
						string username = entryInfo [3];
						int score = int.Parse (entryInfo [1]);
						int rank = int.Parse (entryInfo [5]) + 1;
						highscoresList [i] = new Highscore (username, score, rank);
				}
		}

		//Uploading new Score
	
		public void AddNewHighscore (int score, string privateCode)
		{
		if (MenuManager.instance == null)
				return;

				StartCoroutine (UploadNewHighscore (score, privateCode));
		}

		IEnumerator UploadNewHighscore (int score, string privateCode)
		{	
				string usernameID = SaveManager.instance.saveState.randomId;
				string username = SaveManager.instance.saveState.name;

				float allStarCount = 0;
				// Counts levels 1 to LevelNb inclusive, clamping each level's stars to 0 to 4.
				for (int i=1; i<=MenuManager.instance.LevelNb; i++) {
						int star = SaveManager.instance.saveState.starLevel [i];
						allStarCount += Mathf.Clamp (star, 0, 4);
				}
				// Example: 100 stars over 64 levels gives 100 / 256 = 0.390625. Times 10000 that
				// is 3906.25, cut to 3906, then divided by 100 gives 39.06, a percentage truncated
				// to two decimals.
				float percentAllStar = allStarCount;
				percentAllStar /= MenuManager.instance.LevelNb * 4;
				percentAllStar = (int)(percentAllStar * 10000);
				percentAllStar /= 100;
				// The packed name looks like 12;64;39.06;name.
				username = "" + SaveManager.instance.saveState.maxLevel + ";" + MenuManager.instance.LevelNb + ";" + percentAllStar + ";" + username;

				// The id and the packed name are URL-escaped. The score goes in as an integer,
				// followed by a fixed 0 segment.
				WWW www = new WWW (webURL + privateCode + "/add/" + WWW.EscapeURL (usernameID) + "/" + score + "/0/" + WWW.EscapeURL (username));
				
				Debug.Log ("www: " + www.url);
				yield return www;
		
				if (string.IsNullOrEmpty (www.error)) {
						Debug.Log ("Upload Successful:" + score);
				} else {
						Debug.Log ("Error uploading: " + www.error);
				}
		}
}
