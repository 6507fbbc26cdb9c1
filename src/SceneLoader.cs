/*
 * Fades the screen to white, then loads a scene asynchronously while cycling a loading animation;
 * Awake runs the reverse fade to reveal the new scene. Each load first saves progress through
 * SaveManager. isLoading stops a second load from starting while one is running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SceneLoader : MonoBehaviour
{
	public static SceneLoader instance;

    public UnityEngine.PostProcessing.PostProcessingProfile postProcessingProfil;
    public Image fadeImage;
    public Image loadingImage;
    public Sprite[] loadingAnimationImages;
    
    bool isLoading;

    private void Awake()
    {
        instance = this;

        loadingImage.gameObject.SetActive(false);

        fadeImage.gameObject.SetActive(true);
        fadeImage.canvasRenderer.SetAlpha(1f);
        fadeImage.CrossFadeAlpha(0f, 0.5f, false);

        isLoading = false;
    }

    public void loadScene(string scene)
    {
        if (!isLoading)
            StartCoroutine(AsynchronousLoad(scene));
    }

    IEnumerator AsynchronousLoad(string scene)
    {
        SaveManager.instance.save();

        isLoading = true;

        float startTime = Time.time;
        loadingImage.gameObject.SetActive(true);

        fadeImage.color = Color.white;
        

        // Alpha rises linearly over 0.3 s, so 0.15 s in gives 0.5. The extra frame after alpha
        // reaches 1 lets the opaque fade render before loading begins.
        float dTime = 0;
        float t = 0.3f;
        dTime += Time.deltaTime;
        while (dTime < t)
        {
            float percent = dTime / t;
            fadeImage.canvasRenderer.SetAlpha(percent);
            yield return null;
            dTime += Time.deltaTime;
        }
        fadeImage.canvasRenderer.SetAlpha(1f);

        yield return null;
        
        AsyncOperation ao = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(scene);
        // Activation is held back until progress reaches 0.9, the value Unity reports when loading
        // has finished and only activation is pending; then the scene switches.
        ao.allowSceneActivation = false;
        while (!ao.isDone)
        {
            float progress = Mathf.Clamp01(ao.progress / 0.9f);

            t = Time.time - startTime;
            // Shows six animation frames per second, wrapping around the sprite array: with four
            // sprites, 1.2 s gives 7.2 % 4 = 3.2, so frame 3.
            t = t * 6 % loadingAnimationImages.Length;
            loadingImage.overrideSprite = loadingAnimationImages[(int)t];

            if (ao.progress == 0.9f)
            {
                ao.allowSceneActivation = true;
            }
            yield return null;
        }
    }

}
