// Plain stand-in for the NGUI 2.x UI library: the widgets, panels and helpers the game's scripts use.
// Widgets only keep their state (text, sprite name, colour, fill, clip range, checked...); nothing is
// drawn. Touches are the host's part (NGUI's UICamera): it sends OnPress and OnClick to the object.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Base of every drawn element. alpha is the alpha of color, as in NGUI.</summary>
public abstract class UIWidget : MonoBehaviour
{
	Color mColor = Color.white;
	int mDepth;

	public Color color { get { return mColor; } set { mColor = value; } }

	public float alpha
	{
		get { return mColor.a; }
		set { Color c = mColor; c.a = value; mColor = c; }
	}

	/// <summary>Drawing order within the panel; only kept.</summary>
	public int depth { get { return mDepth; } set { mDepth = value; } }

	/// <summary>NGUI rebuilds the widget's geometry here; nothing is drawn, so there is nothing to do.</summary>
	public virtual void MarkAsChanged() { }

	/// <summary>NGUI sizes the widget to its atlas sprite here; there is no atlas, so the scale is left as it is.</summary>
	public virtual void MakePixelPerfect() { }
}

public class UISprite : UIWidget
{
	string mSpriteName = "";

	/// <summary>The name of the sprite in the atlas; also read back by the game as state.</summary>
	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }
}

public class UISlicedSprite : UISprite
{
}

public class UIFilledSprite : UISprite
{
	float mFillAmount = 1f;

	/// <summary>How much of the sprite is shown, 0 to 1.</summary>
	public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
}

public class UILabel : UIWidget
{
	string mText = "";
	int mMaxLineCount;

	public string text { get { return mText; } set { mText = value; } }

	/// <summary>Lines the text may wrap to; 0 means no limit.</summary>
	public int maxLineCount { get { return mMaxLineCount; } set { mMaxLineCount = value; } }
}

public class UITexture : UIWidget
{
	Material mMaterial;

	public Material material { get { return mMaterial; } set { mMaterial = value; } }
}

public class UIPanel : MonoBehaviour
{
	Vector4 mClipRange;

	/// <summary>The clip window: centre x, centre y, width, height.</summary>
	public Vector4 clipRange { get { return mClipRange; } set { mClipRange = value; } }
}

public class UIRoot : MonoBehaviour
{
	/// <summary>The virtual screen height in UI pixels.</summary>
	public int manualHeight = 720;
}

/// <summary>Sprite names for the button's states; the game sets the shown sprite itself.</summary>
public class UIImageButton : MonoBehaviour
{
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;
}

/// <summary>
/// A checkbox. When its state changes, by a click or by code, it sends functionName to eventReceiver
/// with no argument, as NGUI 2.x does; at Start it applies startsChecked (or the state code set before).
/// </summary>
public class UICheckbox : MonoBehaviour
{
	public UISprite checkSprite;
	public GameObject eventReceiver;
	public string functionName = "OnActivate";
	public bool startsChecked = true;

	bool mChecked = true;
	bool mStarted;

	public bool isChecked { get { return mChecked; } set { Set(value); } }

	void Awake()
	{
		if (checkSprite != null) checkSprite.alpha = startsChecked ? 1f : 0f;
	}

	void Start()
	{
		if (eventReceiver == null) eventReceiver = gameObject;
		mChecked = !startsChecked;
		mStarted = true;
		Set(startsChecked);
	}

	void OnClick()
	{
		if (enabled) isChecked = !isChecked;
	}

	void Set(bool state)
	{
		if (!mStarted)
		{
			// Before Start the state is only remembered; Start applies it.
			mChecked = state;
			startsChecked = state;
			if (checkSprite != null) checkSprite.alpha = state ? 1f : 0f;
			return;
		}
		if (mChecked == state) return;
		mChecked = state;
		if (checkSprite != null) checkSprite.alpha = state ? 1f : 0f;
		if (eventReceiver != null && !string.IsNullOrEmpty(functionName)) eventReceiver.SendMessage(functionName);
	}
}

/// <summary>A button with no script of its own: a click sends functionName to target, with the button as the argument.</summary>
public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	void OnClick()
	{
		if (enabled && target != null && !string.IsNullOrEmpty(functionName)) target.SendMessage(functionName, gameObject);
	}
}

/// <summary>Lays out the active children of its transform in a grid, one cell per child.</summary>
public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	/// <summary>Cells per row (or column when Vertical); 0 puts all in one line.</summary>
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool repositionNow = false;
	public bool sorted = false;

	bool mStarted;

	void Start()
	{
		mStarted = true;
		Reposition();
	}

	void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	/// <summary>
	/// Places each active child at its cell: x grows right, y grows down, z is kept. Before the grid
	/// has started it only asks to be laid out, as NGUI does; Start lays it out.
	/// </summary>
	public void Reposition()
	{
		if (!mStarted)
		{
			repositionNow = true;
			return;
		}
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform t = transform.GetChild(i);
			if (t != null && t.gameObject.activeSelf) list.Add(t);
		}
		if (sorted) list.Sort((a, b) => string.Compare(a.name, b.name, StringComparison.Ordinal));
		int x = 0, y = 0;
		foreach (Transform t in list)
		{
			float z = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, -cellHeight * y, z)
				: new Vector3(cellWidth * y, -cellHeight * x, z);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				y++;
			}
		}
	}
}

/// <summary>A scrollable panel; dragging is not modelled, the game only hands it around.</summary>
public class UIDraggablePanel : MonoBehaviour
{
}

/// <summary>Put on list rows so that dragging a row scrolls its panel.</summary>
public class UIDragPanelContents : MonoBehaviour
{
	public UIDraggablePanel draggablePanel;
}

/// <summary>A text input field; the game only shows and hides it.</summary>
public class UIInput : MonoBehaviour
{
}
