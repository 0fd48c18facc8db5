// Stand-in for Unity's UI (UnityEngine.UI.Graphic, Text, Image, RectMask2D, LayoutRebuilder): nothing is drawn or laid out, values are held.
namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color { get; set; } = Color.white;
		public RectTransform rectTransform => transform as RectTransform;
	}

	public class Text : Graphic
	{
		public string text { get; set; } = "";
		public int fontSize { get; set; } = 14;

		// Lines of text times the line height (1.2 x font size).
		public float preferredHeight => (string.IsNullOrEmpty(text) ? 0 : text.Split('\n').Length) * fontSize * 1.2f;
	}

	public class Image : Graphic
	{
		public Sprite sprite { get; set; }

		public void SetNativeSize()
		{
		}
	}

	public class RectMask2D : Behaviour
	{
		public RectTransform rectTransform => transform as RectTransform;

		public void PerformClipping()
		{
		}
	}

	public static class LayoutRebuilder
	{
		public static void MarkLayoutForRebuild(RectTransform rect)
		{
		}
	}
}
