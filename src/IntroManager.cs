/*
 * Runs the intro scene. Start keeps the screen awake and schedules the Menu scene after launchTime
 * seconds and the logo animation at 20 s. It shows a bottom banner ad unless the save says ads
 * were removed, and it starts the light and portal texture effects.
 */
using UnityEngine;
using System.Collections;

using GoogleMobileAds.Api;

public class IntroManager : MonoBehaviour {

	public GameObject portal;


	private const string AD_UNIT_ID = "ca-app-pub-0000000000000000/0000000000";
	private const string INTERSTITIAL_ID = "";
	BannerView bannerView;

	public float launchTime = 3;

	// Use this for initialization
	void Start () {
		Screen.sleepTimeout = SleepTimeout.NeverSleep;



		SaveManager.instance.saveState.fromLevel = 0;
		// With the default launchTime of 3, the Menu loads before the 20 s logo call unless the
		// inspector sets a longer value.
		Invoke ("launchMenu", launchTime);

		Invoke ("logo", 20);

		if (!SaveManager.instance.saveState.noAds)
		{
			bannerView = new BannerView(AD_UNIT_ID, AdSize.SmartBanner, AdPosition.Bottom);

			AdRequest request = new AdRequest.Builder().Build();

			bannerView.LoadAd(request);
		}

		StartCoroutine ("lightChange");

		// Needs a SkinnedMeshRenderer under portal. Reading .material gives that renderer its own
		// material instance, so the scroll leaves the shared asset untouched.
		StartCoroutine (movePortal (portal.GetComponentInChildren<SkinnedMeshRenderer> ().material));
	}

	// The next scene requests its own banner.
	void OnDestroy () {
		if (bannerView != null)
			bannerView.Destroy ();
	}

	public Light lightDir;
	public Color col;

	public Animation logoAnim;

	public void launchMenu(){
		SceneLoader.instance.loadScene ("Menu");
	}
	void logo(){
		logoAnim.Play ("SeQIntroLogo");
	}

	IEnumerator movePortal(Material mat){
	
		Vector2 offset = mat.mainTextureOffset;
		while (true) {
			// The offset grows by one texture height per second without bound, and the texture's
			// wrap mode decides how it repeats.
			offset.y += Time.deltaTime;
			mat.mainTextureOffset = offset;

			yield return null;
		}
	}

	IEnumerator lightChange(){

		Color colSave = lightDir.color;
		float intensitySave = lightDir.intensity;

		// 5.16 s matches the length of the players' first walk in IntroPlayers.
		yield return new WaitForSeconds(5.16f);


		lightDir.color = col;
		lightDir.intensity = 2.37f;


		yield return new WaitForSeconds(14f);

		lightDir.color = colSave;
		lightDir.intensity = intensitySave;

	}

}
