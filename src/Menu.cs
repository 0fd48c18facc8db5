/*
 * Per-menu flags for needing a background panel and blocking gameplay.
 */
using UnityEngine;

public class Menu : MonoBehaviour 
{
	public bool requiresBackgroundPanel = false;

	public bool blocksGameplay = false;
}
