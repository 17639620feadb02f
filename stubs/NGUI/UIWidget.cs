// Stand-in for NGUI's UIRect, UIWidget, UIBasicSprite, UISprite, UITexture, UILabel and UIDrawCall:
// nothing is drawn; the values the game sets (text, sprite name, colour, size, depth ...) are kept and read back.
using UnityEngine;

public class UIRect : MonoBehaviour
{
	protected float mAlpha = 1f;
	public virtual float alpha { get { return mAlpha; } set { mAlpha = value; } }
}

public class UIDrawCall : MonoBehaviour
{
	public int renderQueue = 3000;
}

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, Left, Center, Right, Bottom }

	public Color color = Color.white;
	public Pivot pivot = Pivot.Center;
	public int depth = 0;
	public int width = 100;
	public int height = 100;
	protected Texture mTexture;

	// Set once the widget is drawn; nothing is drawn here, so it stays null.
	public UIDrawCall drawCall { get { return null; } }

	public override float alpha { get { return color.a; } set { color.a = value; } }

	public Vector2 localSize { get { return new Vector2(width, height); } }

	// NGUI 3 keeps this only for old callers: always one.
	public Vector2 relativeSize { get { return Vector2.one; } }

	public Texture mainTexture { get { return mTexture; } set { mTexture = value; } }

	public void SetDimensions(int w, int h)
	{
		width = w;
		height = h;
	}
}

public class UIBasicSprite : UIWidget
{
	public enum Type { Simple }
	public enum FillDirection { Radial360 }

	public Type type = Type.Simple;
	public FillDirection fillDirection = FillDirection.Radial360;
	public bool invert = false;
	float mFillAmount = 1f;

	public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
}

public class UISprite : UIBasicSprite
{
	public UIAtlas atlas;
	public string spriteName;
}

public class UITexture : UIBasicSprite { }

public class UILabel : UIWidget
{
	public enum Overflow { ShrinkContent, ResizeFreely }

	public string text = "";
	public UIFont bitmapFont;
	public Color gradientTop = Color.white;
	public Color gradientBottom = new Color(0.7f, 0.7f, 0.7f);
	public Overflow overflowMethod = Overflow.ShrinkContent;
	public int languageCode = 0;
	public int lineWidth = 0;

	public UIFont font { get { return bitmapFont; } set { bitmapFont = value; } }

	// Takes over the look and text of another label.
	public void Copy(UILabel src)
	{
		text = src.text;
		bitmapFont = src.bitmapFont;
		color = src.color;
		gradientTop = src.gradientTop;
		gradientBottom = src.gradientBottom;
		overflowMethod = src.overflowMethod;
		languageCode = src.languageCode;
		pivot = src.pivot;
		depth = src.depth;
		width = src.width;
		height = src.height;
		lineWidth = src.lineWidth;
	}
}
