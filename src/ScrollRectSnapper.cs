using UnityEngine;

/// <summary>
/// Marks the content child nearest the centre as snapped and eases the content to centre it.
/// Runs on unscaled time, since menus stay usable while the game is stopped.
/// </summary>
public class ScrollRectSnapper : MonoBehaviour
{
	public RectTransform content;

	public GameObject snappedObject { get; set; }

	void Update()
	{
		float nearest = float.MaxValue;
		for(int i = 0; i < content.childCount; i++)
		{
			Transform child = content.GetChild(i);
			float offset = Mathf.Abs(child.localPosition.x + content.localPosition.x);
			// On a tie the later child wins: a rebuilt list's new cells come after the old ones
			// that are destroyed at the end of the frame.
			if(offset <= nearest)
			{
				nearest = offset;
				snappedObject = child.gameObject;
			}
		}

		Vector3 position = content.localPosition;
		position.x = Mathf.Lerp(position.x, -snappedObject.transform.localPosition.x, 10.0f * Time.unscaledDeltaTime);
		content.localPosition = position;
	}
}
