using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A menu with a text and an optional link; its buttons call OnButtonPressed with their name.
/// </summary>
public class SimpleDialog : MonoBehaviour
{
	public Text text;
	public string link;

	public event System.Action<SimpleDialog, string> buttonPressed;

	/// <summary>
	/// Opens the link if any and closes the dialog before raising buttonPressed, so a handler may
	/// open the next dialog.
	/// </summary>
	public void OnButtonPressed(string button)
	{
		Game.instance.PlayButtonSFX();

		if(!string.IsNullOrEmpty(link))
		{
			Application.OpenURL(link);
		}

		GameplayUI.instance.OpenPreviousMenu();

		if(buttonPressed != null)
		{
			buttonPressed(this, button);
		}
	}
}
