/*
 * Builds a share message from a translated caption and the store link (SharePercent also adds the
 * save's total completion percent), then captures the current frame as a PNG in the persistent
 * data folder. Outside the editor, it sends the image and message through an Android ACTION_SEND
 * intent. The share button's image is disabled before the capture and enabled again afterwards.
 * isProcessing keeps captures from overlapping.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using System;
using System.IO;

public class ShareImageCanvas : MonoBehaviour
{
    private bool isProcessing = false;
    public Image buttonShare;
    string message = string.Empty;

    // Runs when the game is started
    public void Start()
    {
    }

    public void SharePercent()
    {
        message = TranslationContent.instance.getTranslation(79) + SaveManager.instance.saveState.totalPercent + " % : https://play.google.com/store/apps/details?id=com.cymevo.Tetra";
        Debug.Log(message);
        if (buttonShare)
        {
            buttonShare.enabled = false;
        }
        if (!isProcessing)
        {
            StartCoroutine(ShareScreenshot());
        }
    }

    public void Share()
    {
        message = TranslationContent.instance.getTranslation(80) + "  : https://play.google.com/store/apps/details?id=com.cymevo.Tetra";
        Debug.Log(message);
        if (buttonShare)
        {
            buttonShare.enabled = false;
        }
        if (!isProcessing)
        {
            StartCoroutine(ShareScreenshot());
        }
    }

    // Shares the screenshot
    public IEnumerator ShareScreenshot()
    {
        // Waiting for the end of the frame lets ReadPixels copy the fully rendered frame, drawn
        // without the disabled button.
        isProcessing = true;
        // Wait for rendering to complete
        yield return new WaitForEndOfFrame();

        // Creates the Texture2D used to house the screenshot
        Texture2D screenTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, true);
        // Reads the screenshot from the screen
        screenTexture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        // Applies the screenshot
        screenTexture.Apply();

        // Converts the Texture2D to a PNG
        var dataToSave = screenTexture.EncodeToPNG();
        // Only the PNG bytes are needed from here on, so the texture is released at once.
        Destroy(screenTexture);

        // Creates a path name to save the file to (and ensures the png file extention)
        string destination = System.IO.Path.Combine(Application.persistentDataPath, System.DateTime.Now.ToString("yyyy-MM-dd-HHmmss") + ".png");


        File.WriteAllBytes(destination, dataToSave);


        // Attempts to share (on android)
        if (!Application.isEditor)
        {
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
            intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));

            AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
            AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + destination);

            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
            intentObject.Call<AndroidJavaObject>("setType", "text/plain");
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), message);
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), "SUBJECT");
            // setType replaces the earlier "text/plain", so the intent goes out typed as
            // image/png.
            intentObject.Call<AndroidJavaObject>("setType", "image/png");

            AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");

            // startActivity returns without waiting for the user, so the flag and the button are
            // reset right after the intent is launched.
            currentActivity.Call("startActivity", intentObject);
        }
        isProcessing = false;

        if (buttonShare)
        {
            buttonShare.enabled = true;
        }
    }
}
