/*
 * Fills a UI Text from a localization key when the object wakes and, in Update mode, every frame.
 * Translated text that contains '{' is handed to the ILocalizedDataSource on dataSource to fill in
 * values.
 */
using UnityEngine;
using UnityEngine.UI;

public interface ILocalizedDataSource
{
	string ProvideDataForLocalizedText(string key, string text);
}

public class Localized : MonoBehaviour 
{
	public enum LocalizedUpdateTime
	{
		Awake,
		Update,
		Never
	}

	public string key;
	public GameObject dataSource;

	public LocalizedUpdateTime updateTime = LocalizedUpdateTime.Update;

	private Text mLabel;

	private static bool mDisplayMissingKeys = true;

    // Use this for initialization
    void Awake () 
	{
		// Update mode also refreshes here, so the text is right before the first frame.
		if (updateTime != LocalizedUpdateTime.Never)
		{
			UpdateText();
		}
    }

    void Update()
    {
		if (updateTime == LocalizedUpdateTime.Update)
		{
			UpdateText();
		}
    }

	private void UpdateText()
	{
		if (mLabel == null)
		{
			mLabel = GetComponent<Text>();
		}

		string text = EMLocalizedText.Get(key);
		// A result equal to the key counts as missing, and the label keeps its old text.
		if (text != key)
		{
			if (text.Contains("{"))
			{
				ILocalizedDataSource localizedDataSource = dataSource.GetComponent<ILocalizedDataSource>();
				if (localizedDataSource == null)
				{
					Debug.LogError("Data source does not implement ILocalizedDataSource: " + dataSource.name);
				}
				else
				{
					text = localizedDataSource.ProvideDataForLocalizedText(key, text);
				}
			}
			
			mLabel.text = text;
		}
		else
		{
			if (mDisplayMissingKeys)
			{
				Debug.LogError("String key missing: " + key);
			}
		}
	}
}
