// Stand-in for NGUI (the UI widget library): widgets whose size is their transform's scale, atlases with sprite
// rects, NGUIMath, and the delivery of a tap as OnClick to the topmost collider under it.
using System.Linq;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;

	public virtual void MakePixelPerfect() { }

	internal virtual float lines { get { return 1f; } }
}

public class UILabel : UIWidget
{
	public string text = "";

	internal override float lines { get { return string.IsNullOrEmpty(text) ? 1f : text.Split('\n').Length; } }
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
}

public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName = "";
	public float fillAmount = 1f;

	// The sprite's rect in the atlas, as texture coordinates measured from the bottom.
	public Rect outerUV
	{
		get
		{
			Rect r = atlas.GetRect(spriteName);
			float w = atlas.texture.width, h = atlas.texture.height;
			return new Rect(r.x / w, 1f - (r.y + r.height) / h, r.width / w, r.height / h);
		}
	}

	public override void MakePixelPerfect()
	{
		Rect r = atlas.GetRect(spriteName);
		transform.localScale = new Vector3(r.width * atlas.pixelSize, r.height * atlas.pixelSize, 1f);
	}
}

public class UISlider : MonoBehaviour
{
	float value;

	public float sliderValue
	{
		get { return value; }
		set { this.value = Mathf.Clamp01(value); }
	}
}

// Sprite rects in pixels, measured from the top left of the atlas texture.
public class UIAtlas : MonoBehaviour
{
	public Texture texture;
	public float pixelSize = 1f;
	public string[] spriteNames;
	public Rect[] spriteRects;

	internal Rect GetRect(string spriteName)
	{
		int i = System.Array.IndexOf(spriteNames, spriteName);
		return i < 0 ? new Rect() : spriteRects[i];
	}
}

public static class NGUIMath
{
	public static Rect ConvertToPixels(Rect rect, int width, int height, bool round)
	{
		float xMin = rect.xMin * width, xMax = rect.xMax * width;
		float yMin = (1f - rect.yMax) * height, yMax = (1f - rect.yMin) * height;
		if (round)
		{
			xMin = Mathf.RoundToInt(xMin);
			xMax = Mathf.RoundToInt(xMax);
			yMin = Mathf.RoundToInt(yMin);
			yMax = Mathf.RoundToInt(yMax);
		}
		return new Rect(xMin, yMin, xMax - xMin, yMax - yMin);
	}

	// The world bounds of every active widget under the transform; a label is as tall as its lines.
	public static Bounds CalculateAbsoluteWidgetBounds(Transform trans)
	{
		Bounds bounds = new Bounds(trans.position, Vector3.zero);
		bool first = true;
		foreach (UIWidget w in Widgets(trans))
		{
			Vector3 s = w.transform.lossyScale;
			Bounds b = new Bounds(w.transform.position, new Vector3(System.Math.Abs(s.x), System.Math.Abs(s.y) * w.lines, 0f));
			if (first) bounds = b;
			else bounds.Encapsulate(b);
			first = false;
		}
		return bounds;
	}

	static System.Collections.Generic.IEnumerable<UIWidget> Widgets(Transform trans)
	{
		if (!trans.gameObject.activeInHierarchy) yield break;
		UIWidget w = trans.GetComponent<UIWidget>();
		if (w != null && w.enabled) yield return w;
		foreach (Transform child in trans)
		{
			foreach (UIWidget inner in Widgets(child)) yield return inner;
		}
	}
}

static class UICamera
{
	static GameObject pressed;

	// OnClick goes to the topmost (lowest z, then newest) active collider under the pointer when the press
	// and the release are both on it.
	internal static void Process()
	{
		if (Input.GetMouseButtonDown(0)) pressed = Topmost();
		if (!Input.GetMouseButtonUp(0)) return;
		GameObject released = Topmost();
		if (released != null && released == pressed) released.SendMessage("OnClick");
		pressed = null;
	}

	static GameObject Topmost()
	{
		return Physics.SphereCastAll(Camera.main.ScreenPointToRay(Input.mousePosition), 0f, float.MaxValue)
			.Select(h => h.collider.gameObject)
			.OrderBy(go => go.collider.bounds.center.z)
			.ThenByDescending(go => go.order)
			.FirstOrDefault();
	}
}
