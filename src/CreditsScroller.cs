/*
 * Scrolls the credits text upward at 30 units per second. Once the text has travelled its full
 * preferred height plus the mask height, it is put back just below the mask so the scroll loops.
 */
using UnityEngine;
using UnityEngine.UI;
using Holoville.HOTween;

public class CreditsScroller : MonoBehaviour {
	public Text credits;
	
	private RectMask2D mRectMask;
	private float mStartY;
	
	void OnEnable() {
		GetComponent<RectMask2D>().PerformClipping ();
		mRectMask = GetComponent<RectMask2D>();
		
		Vector3 lp = credits.transform.localPosition;
		// With centred pivots, this puts the text's top edge at the mask's bottom edge.
		lp.y = -credits.rectTransform.sizeDelta.y / 2f - mRectMask.rectTransform.sizeDelta.y / 2f;
		credits.transform.localPosition = lp;
	}
	
	void Update () {
		
		credits.transform.position += Vector3.up * Time.deltaTime * 30f;
	
		// The limit is the start y plus the text's preferred height and the mask height.
		float maxY = -credits.rectTransform.sizeDelta.y / 2f - mRectMask.rectTransform.sizeDelta.y / 2 + (credits.preferredHeight + mRectMask.rectTransform.sizeDelta.y);
		if (credits.transform.localPosition.y > maxY) {
			Vector3 lp = credits.transform.localPosition;
			lp.y = -credits.rectTransform.sizeDelta.y / 2f - mRectMask.rectTransform.sizeDelta.y / 2f;
			credits.transform.localPosition = lp;
			
		}
	}
}
