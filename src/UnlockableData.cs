/*
 * Awake reads Resources/Unlockables.txt into items, one per line of ten '|'-separated fields: type
 * name, identifier, rarity, name key, sprite path, comma lists of extra sprite and effect names,
 * and three special-unlock texts. Lines starting with "#" or with fewer than ten fields are
 * skipped; a bad type name or number makes Awake throw. Lookups scan the list in file order, so
 * where identifiers or sprites repeat, the first item wins.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Persistent singleton listing the characters and launchers read from Resources/Unlockables.txt.
/// Identifier -1 is the "random" item of each type (rarity -1, always unlocked).
/// </summary>
public class UnlockableData : MonoBehaviour
{
	public enum UnlockableItemType
	{
		Character,
		Launcher
	}

	public class UnlockableItem
	{
		public UnlockableItemType type;
		public int identifier;
		public int rarity;
		public string nameKey;
		public Sprite sprite;
		public Sprite[] associatedSprites;
		public string[] associatedSFX;
		public string specialUnlockLink;
		public string specialUnlockGameName;
		public string specialUnlockCreator;

		public string LocalizedName()
		{
			return EMLocalizedText.Get(nameKey);
		}
	}

	public static UnlockableData instance { get; private set; }

	private List<UnlockableItem> mItems = new List<UnlockableItem>();

	void Awake()
	{
		instance = this;

		foreach(string line in Resources.Load<TextAsset>("Unlockables").text.Split('\n'))
		{
			// Trim removes a trailing '\r' and spaces so the last field ends cleanly; a line with
			// more than ten fields is still read, its extra fields ignored.
			string[] fields = line.Trim().Split('|');
			if(fields.Length < 10 || line.StartsWith("#"))
			{
				continue;
			}

			UnlockableItem item = new UnlockableItem();
			item.type = (UnlockableItemType)System.Enum.Parse(typeof(UnlockableItemType), fields[0]);
			item.identifier = int.Parse(fields[1]);
			item.rarity = int.Parse(fields[2]);
			item.nameKey = fields[3];
			item.sprite = Resources.Load<Sprite>(fields[4]);
			// Each comma-separated name becomes a loaded sprite; an empty field gives an empty
			// array, and a name Resources cannot find gives a null entry.
			item.associatedSprites = System.Array.ConvertAll(Names(fields[5]), name => Resources.Load<Sprite>(name));
			item.associatedSFX = Names(fields[6]);
			item.specialUnlockLink = fields[7];
			item.specialUnlockGameName = fields[8];
			item.specialUnlockCreator = fields[9];
			mItems.Add(item);
		}
	}

	private static string[] Names(string list)
	{
		return list.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
	}

	public Sprite CharacterWithIdentifier(int identifier)
	{
		return FindUnlockableItem(identifier, UnlockableItemType.Character).sprite;
	}

	public Sprite LauncherWithIdentifier(int identifier)
	{
		return FindUnlockableItem(identifier, UnlockableItemType.Launcher).sprite;
	}

	public UnlockableItem FindUnlockableItem(int identifier, UnlockableItemType type)
	{
		// Gives null when no item has this identifier and type.
		return mItems.Find(item => item.identifier == identifier && item.type == type);
	}

	/// <summary>
	/// Items of the type in file order; rarity -1 means any rarity (and includes the random item).
	/// </summary>
	public List<UnlockableItem> UnlockablesWithRarity(int rarity, UnlockableItemType type, bool includeUnlocked)
	{
		// GameData.IsItemUnlocked is consulted only when includeUnlocked is false; rarity 2 with
		// false, for example, lists the still-locked rarity-2 items of the type.
		return mItems.FindAll(item => item.type == type && (rarity == -1 || item.rarity == rarity) && (includeUnlocked || !GameData.instance.IsItemUnlocked(item)));
	}

	public int IdentifierForUnlockable(Sprite sprite)
	{
		return IdentifierForSprite(sprite, null);
	}

	public int IdentifierForCharacter(Sprite sprite)
	{
		return IdentifierForSprite(sprite, UnlockableItemType.Character);
	}

	public int IdentifierForLauncher(Sprite sprite)
	{
		return IdentifierForSprite(sprite, UnlockableItemType.Launcher);
	}

	/// <summary>
	/// A sprite of another type (MenuCustomize's root view reads both lists as launchers) gives -1.
	/// </summary>
	private int IdentifierForSprite(Sprite sprite, UnlockableItemType? type)
	{
		// A null type (from IdentifierForUnlockable) matches either type, so the first item in
		// file order with that sprite gives the identifier.
		UnlockableItem found = mItems.Find(item => item.sprite == sprite && (type == null || item.type == type));
		return found == null ? -1 : found.identifier;
	}
}
