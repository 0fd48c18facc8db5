/*
 * Runs the customize screen, where the player browses characters and launchers in two horizontal
 * scroll lists and picks or buys one. OnEnable rebuilds both lists from UnlockableData, scrolls
 * them to the choices stored in GameData and refreshes the preview sprites. Which view is active
 * (root, characterSelect or launcherSelect) is the state that Update, UpdateTitle, the scaling and
 * OnSelectPressed read to decide which list and lookup to use. Each frame Update rescales cells
 * and refreshes the title, rarity gem, info button and select label, then LateUpdate places the
 * highlight markers on the chosen cells.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using System.Collections.Generic;

public class MenuCustomize : MonoBehaviour
{
	/// <summary>
	/// When true, locked items show a fixed price label and are unlocked directly on select, as in
	/// the macOS editor.
	/// </summary>
	private const bool kDebugBuild = false;

	public GameObject characterSelect;
	public GameObject launcherSelect;
	public GameObject root;

	public RectTransform characterContentRect;
	public RectTransform launcherContentRect;
	public ScrollRectSnapper characterScrollRectSnapper;
	public ScrollRectSnapper launcherScrollRectSnapper;
	public GameObject selectButton;

	public Avatar avatar;
	public Transform activeCharacterHighlight;
	public Transform activeLauncherHighlight;

	public GameObject unlockButton;
	public GameObject unlockSmallButton;
	public GameObject infoButton;

	public GameObject customizeSelectCellPrefab;

	public Image currentCharacter;
	public Image currentLauncher;

	/// <summary>
	/// Guards a one-time capture of the preview sprites' layout, which UpdateUI restores after
	/// centering them for id -1.
	/// </summary>
	private bool mSetup = false;
	private Vector3 mCurrentCharacterPosition;
	private Vector3 mCurrentLauncherPosition;
	private float mCurrentLauncherRotation;

	public Text title;

	/// <summary>
	/// Set by OnInfoPressed before the dialog opens. The next OnEnable clears it and returns before
	/// resetting to the root view and rebuilding the lists, so the browsing state survives.
	/// </summary>
	private bool mShowingInfoDialog = false;

	public Image gem;
	public Sprite commonIndicatorSprite;
	public Sprite uncommonIndicatorSprite;
	public Sprite rareIndicatorSprite;

	void OnEnable()
	{
		if (!mSetup)
		{
			mCurrentCharacterPosition = currentCharacter.transform.localPosition;
			mCurrentLauncherPosition = currentLauncher.transform.localPosition;
			mCurrentLauncherRotation = currentLauncher.transform.eulerAngles.z;

			mSetup = true;
		}

		Game.instance.PlayButtonSFX();

		if (mShowingInfoDialog)
		{
			mShowingInfoDialog = false;
			return;
		}

		// Resets to the root view before the lists are filled, so every normal open starts there.
		OnBackPressed();

		DynamicallyPopulate(characterContentRect, UnlockableData.UnlockableItemType.Character);
		DynamicallyPopulate(launcherContentRect, UnlockableData.UnlockableItemType.Launcher);

		LayoutRebuilder.MarkLayoutForRebuild(characterContentRect);
		LayoutRebuilder.MarkLayoutForRebuild(launcherContentRect);

		ScaleElementsBasedOnDistanceFromCenter(characterContentRect);
		ScaleElementsBasedOnDistanceFromCenter(launcherContentRect);

		ScrollToChosenItems();

		UpdateUI();
	}

	void UpdateUI()
	{
		// An id of -1 centers the preview at the origin, with the launcher unrotated. Any other id
		// restores the layout cached on first enable, and SetNativeSize then fits each Image to
		// its new sprite.
		currentCharacter.sprite = UnlockableData.instance.CharacterWithIdentifier(GameData.instance.chosenCharacter);
		currentLauncher.sprite = UnlockableData.instance.LauncherWithIdentifier(GameData.instance.chosenLauncher);

		// Handle cases where we want to center the sprites
		if (GameData.instance.chosenCharacter == -1)
		{
			currentCharacter.transform.localPosition = Vector3.zero;
		}
		else
		{
			currentCharacter.transform.localPosition = mCurrentCharacterPosition;
		}

		if (GameData.instance.chosenLauncher == -1)
		{
			currentLauncher.transform.localPosition = Vector3.zero;
			currentLauncher.transform.localRotation = Quaternion.identity;
		}
		else
		{
			currentLauncher.transform.localPosition = mCurrentLauncherPosition;
			currentLauncher.transform.localRotation = Quaternion.Euler(0, 0, mCurrentLauncherRotation);
		}

		currentCharacter.SetNativeSize();
		currentLauncher.SetNativeSize();
	}

	/// <summary>
	/// Destroy only takes effect at the end of the frame, so indexing by childCount while
	/// destroying stays stable. New cells sit 120 apart around the middle: 5 items give a width of
	/// 300 and x = -300, -180, -60, 60, 180, all at full scale 0.005.
	/// </summary>
	void DynamicallyPopulate(RectTransform container, UnlockableData.UnlockableItemType type)
	{
		// Destroy all existing children
		for (int i = 0; i < container.childCount; ++i)
		{
			Destroy(container.GetChild(i).gameObject);
		}

		List<UnlockableData.UnlockableItem> items = UnlockableData.instance.UnlockablesWithRarity(-1, type, true);

		for (int i = 0; i < items.Count; ++i)
		{
			UnlockableData.UnlockableItem item = items[i];
			// Create new
			GameObject obj = Instantiate(customizeSelectCellPrefab);
			obj.GetComponent<Image>().sprite = item.sprite;
			obj.GetComponent<Image>().SetNativeSize();
			obj.transform.SetParent(container);

			float width = items.Count / 2f * 120f;
			obj.transform.localPosition = new Vector3(i * 120f - width, 0f, 0f);
			obj.transform.localScale = new Vector3(0.005f, 0.005f, 1f);
		}
	}

	/// <summary>
	/// Maps each cell's sprite back to an identifier. The last match wins, and with no match the
	/// first child is returned, so the container needs at least one child.
	/// </summary>
	Transform ChosenItem(RectTransform scrollRect, int chosenItemId)
	{
		Transform chosenObj = scrollRect.GetChild(0);

		for (int i = 0; i < scrollRect.childCount; ++i)
		{
			int identifier = UnlockableData.instance.IdentifierForUnlockable(scrollRect.GetChild(i).GetComponent<Image>().sprite);
			if (identifier == chosenItemId)
			{
				chosenObj = scrollRect.GetChild(i);
			}
		}

		return chosenObj;
	}

	void ScrollToChosenItems()
	{
		// Shifts each list by minus the chosen cell's x so that cell sits at the content's origin;
		// for example, a cell at 180 puts the content at -180. It then tells the snapper that cell
		// is selected, so UpdateTitle and OnSelectPressed read it.
		Transform chosenObj = ChosenItem(characterContentRect, GameData.instance.chosenCharacter);
		// hacky
		characterContentRect.transform.localPosition = new Vector3(-chosenObj.transform.localPosition.x, characterContentRect.transform.localPosition.y, characterContentRect.transform.localPosition.z);
		characterScrollRectSnapper.snappedObject = chosenObj.gameObject;
		
		chosenObj = ChosenItem (launcherContentRect, GameData.instance.chosenLauncher);
		//hacky
		launcherContentRect.transform.localPosition = new Vector3(-chosenObj.transform.localPosition.x, launcherContentRect.transform.localPosition.y, launcherContentRect.transform.localPosition.z);
		launcherScrollRectSnapper.snappedObject = chosenObj.gameObject;
	}

	/// <summary>
	/// In the root view this leaves the menu; in a select view it only goes back to root.
	/// </summary>
	public void OnClosePressed()
    {
        Game.instance.PlayButtonSFX();

		if (root.activeSelf)
        	GameplayUI.instance.OpenPreviousMenu();
		else
			OnBackPressed();
	}

	/// <summary>
	/// Switches to the character list and swaps the large unlock button for the small one. Update
	/// decides again each frame whether the info button turned on here stays shown.
	/// </summary>
	public void OnCharacterPressed()
	{
		Game.instance.PlayButtonSFX();
		characterSelect.SetActive(true);
		root.SetActive(false);
		selectButton.SetActive(true);

		ScaleElementsBasedOnDistanceFromCenter(characterContentRect);

		ScrollToChosenItems();

		unlockButton.SetActive(false);
		unlockSmallButton.SetActive(true);
		
		infoButton.SetActive(true);
	}

    public void OnLauncherPressed()
    {
		Game.instance.PlayButtonSFX();
		launcherSelect.SetActive(true);
		root.SetActive(false);
		selectButton.SetActive(true);
		
		ScaleElementsBasedOnDistanceFromCenter(launcherContentRect);

		ScrollToChosenItems();

		unlockButton.SetActive(false);
		unlockSmallButton.SetActive(true);
		
		infoButton.SetActive(true);
    }

    /// <summary>
    /// Returns to the root view; OnEnable and OnClosePressed also use it as the reset.
    /// </summary>
    public void OnBackPressed()
    {
		Game.instance.PlayButtonSFX();
		characterSelect.SetActive(false);
		launcherSelect.SetActive(false);
		root.SetActive(true);
		selectButton.SetActive(false);

		unlockButton.SetActive(true);
		unlockSmallButton.SetActive(false);

		infoButton.SetActive(false);
    }

	/// <summary>
	/// Content width is (children + 3) × 120, so 5 cells give 960. Scale falls linearly with the
	/// cell's x in the content's parent space: 0 gives 0.005, 60 gives 0.004, and 120 or more gives
	/// 0.003. Locked cells are greyed to half brightness at quarter alpha. The lookup used for the
	/// lock test follows whether the character view is active, not which list was passed.
	/// </summary>
	void ScaleElementsBasedOnDistanceFromCenter(RectTransform contentRect)
	{
		float width = (contentRect.transform.childCount + 3) * 120f;
		contentRect.sizeDelta = new Vector2(width, contentRect.sizeDelta.y);

		for (int i = 0; i < contentRect.transform.childCount; ++i)
		{
			RectTransform child = (RectTransform)contentRect.GetChild(i);

			float offset = Mathf.Abs(child.localPosition.x + contentRect.localPosition.x);

			float baseScale = 0.003f;
			float maxScale = 0.005f;

			if (offset > 120f)
			{
				child.localScale = new Vector3(baseScale, baseScale, 1f);
			}
			else
			{
				float newValue = baseScale + (maxScale - baseScale) * (1f -(offset / 120f));
				child.localScale = new Vector3(newValue, newValue, 1f);
			}

            bool unlocked = false;
			if (characterSelect.activeSelf)
			{
				int identifier = UnlockableData.instance.IdentifierForCharacter(child.GetComponent<Image>().sprite);
				unlocked = GameData.instance.IsCharacterUnlocked(identifier);
			}
			else
			{
				int identifier = UnlockableData.instance.IdentifierForLauncher(child.GetComponent<Image>().sprite);
				unlocked = GameData.instance.IsLauncherUnlocked(identifier);
            }

            if (unlocked)
            {
                child.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
            }
            else
            {
				child.GetComponent<Image>().color = new Color(0.5f, 0.5f, 0.5f, 0.25f);
			}
		}
	}

	/// <summary>
	/// Scroll callbacks rescale the list as it moves; Update also rescales both lists every frame.
	/// </summary>
	public void OnCharacterValueChanged(Vector2 value)
	{
		ScaleElementsBasedOnDistanceFromCenter(characterContentRect);
	}

	public void OnLauncherValueChanged(Vector2 value)
	{
		ScaleElementsBasedOnDistanceFromCenter(launcherContentRect);
	}

	/// <summary>
	/// -1 hides the gem; 0, 1 and 2 pick the common, uncommon and rare sprites. Any other value
	/// shows the gem with its previous sprite.
	/// </summary>
	void UpdateRarityGem(int rarity)
	{
		if (rarity == -1)
		{
			gem.gameObject.SetActive(false);
		}
		else
		{
			gem.gameObject.SetActive(true);
			if (rarity == 0)
			{
				gem.sprite = commonIndicatorSprite;
			}
			else if (rarity == 1)
			{
				gem.sprite = uncommonIndicatorSprite;
			}
			else if (rarity == 2)
			{
				gem.sprite = rareIndicatorSprite;
			}

			gem.SetNativeSize();
		}
	}

	/// <summary>
	/// In a select view the snapped cell's sprite is mapped to an item, and that item's localized
	/// name and rarity are shown. The root view shows the generic title and hides the gem.
	/// </summary>
	void UpdateTitle()
	{
		if (characterSelect.activeSelf)
		{
			int identifier = UnlockableData.instance.IdentifierForCharacter(characterScrollRectSnapper.snappedObject.GetComponent<Image>().sprite);
			UnlockableData.UnlockableItem item = UnlockableData.instance.FindUnlockableItem(identifier, UnlockableData.UnlockableItemType.Character);
			title.text = item.LocalizedName();
			UpdateRarityGem(item.rarity);
		}
		else if (launcherSelect.activeSelf)
		{
			int identifier = UnlockableData.instance.IdentifierForLauncher(launcherScrollRectSnapper.snappedObject.GetComponent<Image>().sprite);
			UnlockableData.UnlockableItem item = UnlockableData.instance.FindUnlockableItem(identifier, UnlockableData.UnlockableItemType.Launcher);
			title.text = item.LocalizedName();
			UpdateRarityGem(item.rarity);
		}
		else
		{
			title.text = EMLocalizedText.Get("[CUSTOMIZE]");
			UpdateRarityGem(-1);
		}
	}

	void Update()
	{
		UpdateTitle();

		ScaleElementsBasedOnDistanceFromCenter(launcherContentRect);
		ScaleElementsBasedOnDistanceFromCenter(characterContentRect);

		// Only characters with a non-empty special unlock link show the info button; the launcher
		// and root views always hide it.
		bool showInfoButton = false;
		if (characterSelect.activeSelf)
		{
			int identifier = UnlockableData.instance.IdentifierForCharacter(characterScrollRectSnapper.snappedObject.GetComponent<Image>().sprite);
			UnlockableData.UnlockableItem item = UnlockableData.instance.FindUnlockableItem(identifier, UnlockableData.UnlockableItemType.Character);
			if (item.specialUnlockLink != null && item.specialUnlockLink.Length > 0)
			{
				showInfoButton = true;
			}
		}
		infoButton.SetActive(showInfoButton);

		// update select button
		if (characterSelect.activeSelf)
		{
			int identifier = UnlockableData.instance.IdentifierForCharacter(characterScrollRectSnapper.snappedObject.GetComponent<Image>().sprite);
			bool unlocked = GameData.instance.IsCharacterUnlocked(identifier);
			Text buttonText = selectButton.transform.FindChild("Text").GetComponent<Text>();
			// Unlocked items read as select. Locked ones show the store price of product "char"
			// plus the id (id 3 gives "char3"), or an unavailable label when the store returns no
			// metadata.
			if (unlocked)
			{
				buttonText.text = EMLocalizedText.Get("[SELECT]");
			}
			else
			{
	            if (Application.platform == RuntimePlatform.OSXEditor || kDebugBuild)
	            {
					buttonText.text = "$0.99";
	            }
	            else
	            {
					string identifierStr = "char" + identifier;
			        ProductMetadata product = IAPManager.instance.ProductInformation(identifierStr);
			        if (product == null)
			        {
						buttonText.text = EMLocalizedText.Get("[UNAVAILABLE]");
			        }
			        else
			        {
						buttonText.text = product.localizedPriceString;
			        }
	            }
        	}
		}
		else if (launcherSelect.activeSelf)
		{
			// Same labelling as for characters, using product ids made of "launcher" plus the id.
			int identifier = UnlockableData.instance.IdentifierForLauncher(launcherScrollRectSnapper.snappedObject.GetComponent<Image>().sprite);
			bool unlocked = GameData.instance.IsLauncherUnlocked(identifier);
			Text buttonText = selectButton.transform.FindChild("Text").GetComponent<Text>();
			if (unlocked)
			{
				buttonText.text = EMLocalizedText.Get("[SELECT]");
			}
			else
			{
	            if (Application.platform == RuntimePlatform.OSXEditor || kDebugBuild)
	            {
					buttonText.text = "$0.99";
	            }
	            else
	            {
					string identifierStr = "launcher" + identifier;
			        ProductMetadata product = IAPManager.instance.ProductInformation(identifierStr);
			        if (product == null)
			        {
						buttonText.text = EMLocalizedText.Get("[UNAVAILABLE]");
			        }
			        else
			        {
						buttonText.text = product.localizedPriceString;
			        }
	            }
        	}
		}
	}

	/// <summary>
	/// Runs after Update has rescaled the cells, so each highlight copies the chosen cell's current
	/// world position and 30% of its scale, for example 0.0015 for a centered cell at 0.005.
	/// </summary>
	void LateUpdate()
	{
		Transform obj = ChosenItem(characterContentRect, GameData.instance.chosenCharacter);
		activeCharacterHighlight.transform.position = obj.transform.position;
		activeCharacterHighlight.transform.localScale = obj.transform.localScale * 0.3f;

		obj = ChosenItem(launcherContentRect, GameData.instance.chosenLauncher);
		activeLauncherHighlight.transform.position = obj.transform.position;
		activeLauncherHighlight.transform.localScale = obj.transform.localScale * 0.3f;
	}

	/// <summary>
	/// Acts on the character list only while it is shown, and otherwise on the launcher list. An
	/// unlocked item becomes the stored choice. Outside the editor and debug paths, a locked one
	/// only starts the purchase and logs it. GameData is saved and the previews refreshed either
	/// way.
	/// </summary>
	public void OnSelectPressed()
	{
        Game.instance.PlayButtonSFX();
		if (characterSelect.activeSelf)
		{
			int identifier = UnlockableData.instance.IdentifierForCharacter(characterScrollRectSnapper.snappedObject.GetComponent<Image>().sprite);
			bool unlocked = GameData.instance.IsCharacterUnlocked(identifier);
			if (unlocked)
			{
				GameData.instance.chosenCharacter = identifier;
	            Game.instance.SendAnalyticEvent("CharacterChosenInCustomize", "identifier", identifier);
			}
			else
			{
	            if (Application.platform == RuntimePlatform.OSXEditor || kDebugBuild)
	            {
					GameData.instance.UnlockCharacter(identifier);
	            }
	            else
	            {
					string unlockID = "char" + identifier;
					IAPManager.instance.BuyProductID(unlockID);
	                Game.instance.SendAnalyticEvent("PurchaseCharacterStarted", "identifier", identifier);
	            }
        	}
			GameData.instance.Save();
			UpdateUI();
		}
        else
        {
			int identifier = UnlockableData.instance.IdentifierForLauncher(launcherScrollRectSnapper.snappedObject.GetComponent<Image>().sprite);
			bool unlocked = GameData.instance.IsLauncherUnlocked(identifier);
			if (unlocked)
			{
				GameData.instance.chosenLauncher = identifier;
	            Game.instance.SendAnalyticEvent("LauncherChosenInCustomize", "identifier", identifier);
			}
			else
			{
	            if (Application.platform == RuntimePlatform.OSXEditor || kDebugBuild)
	            {
					GameData.instance.UnlockLauncher(identifier);
	            }
	            else
	            {
					string unlockID = "launcher" + identifier;
					IAPManager.instance.BuyProductID(unlockID);
	                Game.instance.SendAnalyticEvent("PurchaseLauncherStarted", "identifier", identifier);
	            }
        	}
			GameData.instance.Save();
			UpdateUI();
        }
    }

    public void OnUnlockPressed()
    {
        Game.instance.PlayButtonSFX();
        GameplayUI.instance.ShowMenu("MenuUnlock");
    }

    /// <summary>
    /// Always reads the character list, since Update shows this button only there. The item name,
    /// game name and creator are wrapped in rich-text color tags and passed to the localized
    /// template. The flag is set before the dialog opens, so the next OnEnable skips its reset.
    /// </summary>
    public void OnInfoPressed()
    {
        Game.instance.PlayButtonSFX();

		int identifier = UnlockableData.instance.IdentifierForCharacter(characterScrollRectSnapper.snappedObject.GetComponent<Image>().sprite);
		UnlockableData.UnlockableItem item = UnlockableData.instance.FindUnlockableItem(identifier, UnlockableData.UnlockableItemType.Character);

		string text = EMLocalizedText.Get("[FEATURED_CHARACTER]", 
			"<color=green>" + item.LocalizedName() + "</color>",
			"<color=red>" + item.specialUnlockGameName + "</color>",
			"<color=green>" + item.specialUnlockCreator + "</color>"
			);   

		mShowingInfoDialog = true;
		GameplayUI.instance.ShowDialog("MenuDialogOK", text, item.specialUnlockLink);

        Game.instance.SendAnalyticEvent("FeaturedCharacterInfoViewedInCustomize", "identifier", identifier);
    }
}
