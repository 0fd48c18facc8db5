using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI marker above the next charging sandworm; its image turns red once the charge is imminent.
/// </summary>
public class SnakeAlert : MonoBehaviour
{
	public bool imminent
	{
		set { GetComponent<Image>().color = value ? Color.red : Color.white; }
	}
}
