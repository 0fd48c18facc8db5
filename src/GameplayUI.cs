using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scene singleton on the canvas. Its menus are children carrying a Menu; shown menus form a
/// stack of which only the top one is visible.
/// </summary>
public class GameplayUI : MonoBehaviour
{
	public GameObject backgroundPanel;
	public Text pointPopupPrefab;

	private List<Menu> mOpenMenus = new List<Menu>();

	public static GameplayUI instance { get; private set; }

	public int renderingDecreaseLevel { get; private set; }

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		// Every scene load that is not a loop reload starts a new run at the base difficulty.
		if(!Game.instance.looping)
		{
			DailyMissionRegistry.instance.ResetSingleProgress();
			EnemyTime.multiplier = 1;
			Wall.side = -1;
		}
	}

	public GameObject ShowMenu(string menuName)
	{
		if(mOpenMenus.Count > 0)
		{
			mOpenMenus[mOpenMenus.Count - 1].gameObject.SetActive(false);
		}

		Menu menu = transform.Find(menuName).GetComponent<Menu>();
		mOpenMenus.Add(menu);
		return OpenMenu(menu);
	}

	private GameObject OpenMenu(Menu menu)
	{
		backgroundPanel.SetActive(menu.requiresBackgroundPanel);
		menu.gameObject.SetActive(true);
		return menu.gameObject;
	}

	public void OpenPreviousMenu()
	{
		mOpenMenus[mOpenMenus.Count - 1].gameObject.SetActive(false);
		mOpenMenus.RemoveAt(mOpenMenus.Count - 1);

		if(mOpenMenus.Count > 0)
		{
			OpenMenu(mOpenMenus[mOpenMenus.Count - 1]);
		}
		else
		{
			backgroundPanel.SetActive(false);
		}
	}

	public void HideAllMenus()
	{
		foreach(Menu menu in mOpenMenus)
		{
			menu.gameObject.SetActive(false);
		}
		mOpenMenus.Clear();
		backgroundPanel.SetActive(false);
	}

	public bool GameplayBlockingMenuOpen()
	{
		return mOpenMenus.Exists(menu => menu.blocksGameplay);
	}

	public void CreatePointPopupAtWorldPosition(int points, Vector3 worldPosition)
	{
		Text popup = Instantiate(pointPopupPrefab);
		popup.text = "+" + points;
		popup.transform.SetParent(transform);
		popup.transform.position = Camera.main.WorldToScreenPoint(worldPosition);
		Destroy(popup.gameObject, 1.0f);
	}

	public void ShowDialog(string menuName, string text, string link)
	{
		SimpleDialog dialog = ShowMenu(menuName).GetComponent<SimpleDialog>();
		dialog.text.text = text;
		dialog.link = link;
	}
}
