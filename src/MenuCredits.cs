/*
 * Credits menu button handlers: each plays the button sound, then either goes back to the previous
 * menu or opens an external web page.
 */
using UnityEngine;

public class MenuCredits : MonoBehaviour 
{
    public void OnClosePressed()
    {
        Game.instance.PlayButtonSFX();
        GameplayUI.instance.OpenPreviousMenu();
    }

    public void OnFacebookPressed()
    {
        Game.instance.PlayButtonSFX();

		Application.OpenURL("https://www.facebook.com/examplestudio/");
    }

    public void OnTwitterPressed()
    {
        Game.instance.PlayButtonSFX();

        Application.OpenURL("https://twitter.com/exampledev");
    }

    public void OnTumblrPressed()
    {
        Game.instance.PlayButtonSFX();

        Application.OpenURL("http://examplestudio.example");
    }

}
