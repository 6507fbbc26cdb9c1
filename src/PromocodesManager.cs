/*
 * Sends a promo code to the dreamlo web service and reads the reply's first line as status and
 * message. An OK status calls MenuManager.setFull, saves progress and reloads the menu; any other
 * status shows the message text in errorMessage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PromocodesManager : MonoBehaviour
{
    public static PromocodesManager instance;
    private string webURL = "http://dreamlo.com/pc/";
    private string publicCode = "YOUR_DREAMLO_PUBLIC_CODE";
    private string privateCode = "YOUR_DREAMLO_PRIVATE_CODE";
    public Text errorMessage;
    private void Awake()
    {
        instance = this;
    }
    public void CheckPromocode(string promocode)
    {
        // Only runs while a MenuManager exists, since a successful code calls into it.
        if (MenuManager.instance == null)
            return;
        StartCoroutine(ICheckPromocode(promocode));
    }

    IEnumerator ICheckPromocode(string promocode)
    {
        WWW www = new WWW(webURL + publicCode + "/redeem/" + promocode);

        yield return www;

        // On a network error only a console message is printed, and errorMessage is left
        // unchanged.
        if (string.IsNullOrEmpty(www.error))
        {
            FormatPromocodeResult(www.text);
        }
        else
        {
            print("Error Downloading: " + www.error);
        }
    }

    void FormatPromocodeResult(string textStream)
    {
        // The reply is split into nonblank lines of the form status|message, and only the first
        // line is used; for example "OK|text" counts as success.
        string[] entries = textStream.Split(new char[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
        string[] entryInfo = entries[0].Split(new char[] { '|' });
        string status = entryInfo[0];
        string message = entryInfo[1];
        if (status == "OK" )
        {
            MenuManager.instance.setFull();
            SaveManager.instance.save();
            MenuManager.instance.reload();
        }
        else
            errorMessage.text = message;
    }
    
}
