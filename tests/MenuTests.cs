/*
 * Drives the menus through Commands as examples/Play does: pressing named methods on named
 * objects, scrolling content and waiting frames, then reading back UI state, saved data and
 * printed lines. Open, Scroll and SelectText wrap the steps the customize tests share. Several
 * tests restart with keepSave to check that a choice, a purchase or a setting survives into the
 * next start. StandInStore flags are reset in finally blocks so a failing assert does not carry
 * them into later tests.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
	/// <summary>
	/// Shows the customize menu, then builds the handler name from list, e.g. OnCharacterPressed,
	/// to open that list.
	/// </summary>
	static MenuCustomize Open(string list)
	{
		Commands.Run("press Canvas ShowMenu MenuCustomize");
		Commands.Run("press MenuCustomize On" + list + "Pressed");
		return GameObject.Find("MenuCustomize").GetComponent<MenuCustomize>();
	}

	static void Scroll(string content, float dx)
	{
		// Scrolls by dx, then waits 30 frames so the snapper can settle on an item before anything
		// is asserted.
		Commands.Run("scroll " + content + " " + dx);
		Commands.Run("wait 30");
	}

	static string SelectText(MenuCustomize c)
	{
		// The select button's label, which reads Select, a price or Unavailable.
		return c.selectButton.transform.Find("Text").GetComponent<Text>().text;
	}

	[Fact]
	public void CustomizeFillsListsScrollsToChosenAndSnaps()
	{
		Harness.Start();
		// Character 2 is unlocked and chosen, so the list must open already scrolled to it.
		GameData.instance.UnlockCharacter(2);
		GameData.instance.chosenCharacter = 2;
		Commands.Run("press Canvas ShowMenu MenuCustomize");
		MenuCustomize c = GameObject.Find("MenuCustomize").GetComponent<MenuCustomize>();
		Assert.Equal("Customize", c.title.text);
		Assert.False(c.gem.gameObject.activeSelf);
		// Six characters and five launchers fill the lists.
		Assert.Equal(6, c.characterContentRect.childCount);
		Assert.Equal(5, c.launcherContentRect.childCount);

		Commands.Run("press MenuCustomize OnCharacterPressed");
		Assert.True(c.characterSelect.activeSelf && !c.root.activeSelf);
		Image robot = c.characterScrollRectSnapper.snappedObject.GetComponent<Image>();
		Assert.Equal("CharacterRobot", robot.sprite.name);
		Assert.Equal(robot.transform.position, c.activeCharacterHighlight.position);
		Assert.Equal("Robot", c.title.text);
		Assert.Equal("GemUncommon", c.gem.sprite.name);
		Image cat = c.characterContentRect.GetChild(2).GetComponent<Image>();
		// The snapped item is fully opaque, and the others are dimmed to 0.25 alpha.
		Assert.Equal(1f, robot.color.a);
		Assert.Equal(0.25f, cat.color.a);

		// A scroll of 100 snaps to child 2; the content's x becomes the negative of that item's
		// local x, centring it.
		Scroll("CharacterContent", 100);
		Assert.Equal(cat.gameObject, c.characterScrollRectSnapper.snappedObject);
		Assert.Equal(-cat.transform.localPosition.x, c.characterContentRect.localPosition.x, 0);
		Assert.Equal("Space Cat", c.title.text);
		Assert.Equal("GemCommon", c.gem.sprite.name);

		Commands.Run("press MenuCustomize OnBackPressed");
		Commands.Run("press MenuCustomize OnLauncherPressed");
		// After Back, opening the launcher list sets the title from that list's snapped item.
		Assert.Equal("Bazooka", c.title.text);
		Assert.Equal(0.25f, c.launcherContentRect.GetChild(2).GetComponent<Image>().color.a);
	}

	[Fact]
	public void SelectChoosesSavesAndTheNextRunWearsIt()
	{
		Harness.Start();
		GameData.instance.UnlockCharacter(3);
		GameData.instance.UnlockLauncher(2);
		GameData.instance.UnlockLauncher(3);
		MenuCustomize c = Open("Character");
		// -360 lands on character identifier 3, as the printed event shows.
		Scroll("CharacterContent", -360);
		Assert.Contains("CharacterChosenInCustomize {identifier=3}", Harness.Output("press MenuCustomize OnSelectPressed"));
		Commands.Run("press MenuCustomize OnBackPressed");
		Commands.Run("press MenuCustomize OnLauncherPressed");
		Scroll("LauncherContent", 120);
		// Selecting at launcher scroll 120 leaves chosenLauncher at -1.
		Commands.Run("press MenuCustomize OnSelectPressed");
		Assert.Equal(-1, GameData.instance.chosenLauncher);

		// The next start with the save wears the wizard; with chosenLauncher at -1, the run starts
		// with an unlocked launcher recorded in chosenLauncherAtRunStart, and chosenLauncher stays
		// -1.
		Harness.Start(keepSave: true, seed: 3);
		Assert.Equal("CharacterWizard", Harness.avatar.avatarSprite.sprite.name);
		int launcher = GameData.instance.chosenLauncherAtRunStart;
		Assert.True(launcher != -1 && GameData.instance.IsLauncherUnlocked(launcher));
		Assert.Equal(UnlockableData.instance.LauncherWithIdentifier(launcher), Harness.avatar.launcherSprite.sprite);
		Assert.Equal(-1, GameData.instance.chosenLauncher);
	}

	[Fact]
	public void LockedItemShowsPriceAndOnlyAPaidPurchaseUnlocksIt()
	{
		Harness.Start();
		MenuCustomize c = Open("Character");
		Scroll("CharacterContent", -120);
		// Locked character 1 shows its price on the button, and pressing it only starts a
		// purchase.
		Assert.Equal("$0.99", SelectText(c));
		string log = Harness.Output("press MenuCustomize OnSelectPressed");
		Assert.Contains("PurchaseCharacterStarted {identifier=1}", log);
		Assert.False(GameData.instance.IsCharacterUnlocked(1));
		Assert.Equal(0, GameData.instance.chosenCharacter);

		// Only with nextPurchaseSucceeds does the press unlock; it is reset in finally so later
		// presses fail again.
		StandInStore.nextPurchaseSucceeds = true;
		try
		{
			Commands.Run("press MenuCustomize OnSelectPressed");
		}
		finally
		{
			StandInStore.nextPurchaseSucceeds = false;
		}
		Assert.Equal("Select", SelectText(c));
		// The unlock survives a restart with the save.
		Harness.Start(keepSave: true);
		Assert.True(GameData.instance.IsCharacterUnlocked(1));

		// With the store unavailable, a locked launcher's button reads Unavailable; the flag is
		// restored even if the assert fails.
		StandInStore.available = false;
		try
		{
			Harness.Start();
			c = Open("Launcher");
			Scroll("LauncherContent", -120);
			Assert.Equal("Unavailable", SelectText(c));
		}
		finally
		{
			StandInStore.available = true;
		}
	}

	[Fact]
	public void FeaturedInfoOpensItsDialogAndLinkThenReturnsToTheList()
	{
		Harness.Start();
		MenuCustomize c = Open("Character");
		// The info button shows only for the featured item, reached by a scroll of -480.
		Assert.False(c.infoButton.activeSelf);
		Scroll("CharacterContent", -480);
		Assert.True(c.infoButton.activeSelf);
		Commands.Run("press MenuCustomize OnInfoPressed");
		SimpleDialog d = GameObject.Find("MenuDialogOK").GetComponent<SimpleDialog>();
		Assert.Equal("<color=green>Hopper</color> is a guest star from <color=red>Cloud Hopper</color> by <color=green>Example Arcade</color>. Take a look?", d.text.text);
		// OK prints the OpenURL line and returns to the character list, snapped back to that item
		// at content x -240.
		Assert.Contains("OpenURL: https://www.example.com/cloud-hopper", Harness.Output("press MenuDialogOK OnButtonPressed OK"));
		Assert.True(c.characterSelect.activeInHierarchy);
		Assert.Equal(-240, c.characterContentRect.localPosition.x, 0);
		Assert.Equal("Hopper", c.title.text);

		Commands.Run("press MenuCustomize OnBackPressed");
		Commands.Run("press MenuCustomize OnUnlockPressed");
		Assert.NotNull(GameObject.Find("MenuUnlock"));
		// From the unlock menu, OpenPreviousMenu returns to the customize root.
		Commands.Run("press Canvas OpenPreviousMenu");
		Assert.True(c.root.activeInHierarchy);
		Commands.Run("press MenuCustomize OnClosePressed");
		// Closing hides both the menu and the gameplay background panel.
		Assert.False(c.gameObject.activeSelf || GameplayUI.instance.backgroundPanel.activeSelf);
	}

	[Fact]
	public void CreditsScrollUpFromBelowTheMaskStartOverAndOpenLinks()
	{
		Harness.Start();
		Commands.Run("press Canvas ShowMenu MenuPause");
		Commands.Run("press Canvas ShowMenu MenuCredits");
		Transform credits = GameObject.Find("Credits").transform;
		// The credits start below the mask at y -599.4 and rise 300 in 500 frames, 0.6 a frame;
		// after 950 frames they have started over from low again.
		Assert.Equal(-599.4f, credits.localPosition.y, 1);
		Commands.Run("wait 500");
		Assert.Equal(-299.4f, credits.localPosition.y, 1);
		Commands.Run("wait 450");
		Assert.True(credits.localPosition.y < -550);
		// Each link button prints its OpenURL, and closing returns to the pause menu.
		string log = Harness.Output("press MenuCredits OnFacebookPressed", "press MenuCredits OnTwitterPressed", "press MenuCredits OnTumblrPressed", "press MenuCredits OnClosePressed");
		Assert.Contains("OpenURL: https://www.facebook.com/examplestudio/", log);
		Assert.Contains("OpenURL: https://twitter.com/exampledev", log);
		Assert.Contains("OpenURL: http://examplestudio.example", log);
		Assert.NotNull(GameObject.Find("MenuPause"));
		Assert.Null(GameObject.Find("MenuCredits"));
	}

	[Fact]
	public void LocalizedLabelsTranslateFillFromTheirSourceAndKeepMissingKeys()
	{
		Harness.Start();
		Commands.Run("press Canvas ShowMenu MenuPause");
		Assert.Equal("Paused", GameObject.Find("Title").GetComponent<Text>().text);
		Commands.Run("press Canvas OpenPreviousMenu");

		// A missing key prints an error, and the label keeps the text it had.
		Assert.Contains("Error: String key missing: [UNLOCK_INFO]", Harness.Output("press Canvas ShowMenu MenuUnlock"));
		Assert.Equal("Unlock with coins", GameObject.Find("Info").GetComponent<Text>().text);
		Commands.Run("press Canvas OpenPreviousMenu");

		DailyMission m = Array.Find(DailyMissionRegistry.instance.missions, x => x.progressKey == "DestroyChasers");
		m.progress = 4;
		GameObject menu = GameplayUI.instance.ShowMenu("MenuMissionComplete");
		menu.GetComponent<MissionCompleteDialog>().SetupWithMission(m);
		Localized label = menu.GetComponent<MissionCompleteDialog>().descriptionLabel;
		Text text = label.GetComponent<Text>();
		// The description fills {0} with 10 and {1} with progress, and it is refreshed every
		// frame, so the change to 5 shows after one wait.
		Assert.Equal("Destroy 10 chasers (4/10)", text.text);
		m.progress = 5;
		Commands.Run("wait 1");
		Assert.Equal("Destroy 10 chasers (5/10)", text.text);

		// With a data source that lacks ILocalizedDataSource, an error is printed and the raw
		// template is shown.
		label.dataSource = GameplayUI.instance.gameObject;
		Assert.Contains("Data source does not implement ILocalizedDataSource: Canvas", Harness.Output("wait 1"));
		Assert.Equal("Destroy {0} chasers ({1}/{0})", text.text);
	}

	[Fact]
	public void FpsTextShowsTheFramesOfEachSecond()
	{
		Harness.Start();
		Text fps = GameObject.Find("FPS").GetComponent<Text>();
		// After 50 frames the label reads 50 or 51; after it is blanked, it is written again
		// within 51 frames.
		Commands.Run("wait 50");
		Assert.Matches("^FPS: 5[01]$", fps.text);
		fps.text = "";
		Commands.Run("wait 51");
		Assert.Matches("^FPS: 5[01]$", fps.text);
	}

	[Fact]
	public void MusicAndEffectsPlayOnlyWhileEnabled()
	{
		Harness.Start();
		AudioSource music = GameObject.Find("Game").GetComponentsInChildren<AudioSource>()[0];
		Assert.True(music.isPlaying);
		Assert.Equal("Move Forward", music.clip.name);
		// Both switched off: the music stops, and opening a menu prints no effect; switched back
		// on, closing prints the Pop effect.
		string log = Harness.Output("press Game set_musicEnabled false", "press Game set_sfxEnabled false", "press Canvas ShowMenu MenuCustomize");
		Assert.False(music.isPlaying);
		Assert.DoesNotContain("Audio: effect", log);
		log = Harness.Output("press Game set_musicEnabled true", "press Game set_sfxEnabled true", "press MenuCustomize OnClosePressed");
		Assert.True(music.isPlaying);
		Assert.Contains("Audio: effect Pop", log);

		// musicEnabled saved as false keeps the music silent on the next start.
		GameData.instance.musicEnabled = false;
		GameData.instance.Save();
		Harness.Start(keepSave: true);
		Assert.False(GameObject.Find("Game").GetComponentsInChildren<AudioSource>()[0].isPlaying);
	}
}
