/*
 * Builds a scrolling list under the "grid" child. Start stores the singleton and the grid.
 * ConstructLeaderBoard clears the grid's old rows. It then adds rows made from adsItemPrefab, in
 * this order: one "loading" row, then six app rows. Each app row has fixed texts and sprite names
 * and an AdsAppClick id. A final Reposition lays out the new rows. Callers such as
 * GlobalScoresButtone reach the panel through GetInstance, so Start must have run before they call
 * it.
 */
using UnityEngine;

public class GlobalLeaderBoardPanel : MonoBehaviour {
	/// <summary>
	/// Set only in Start, so GetInstance returns null until this component has started.
	/// </summary>
	static GlobalLeaderBoardPanel _instance;
	public GameObject itemPrefab;
	public GameObject adsItemPrefab;

	private UIGrid grid;

	// Use this for initialization
	void Start () {
		_instance = this;
		
		// The panel needs a direct child named "grid" that carries a UIGrid. Without it this line
		// throws, and ConstructLeaderBoard later fails on a null grid.
		grid = (transform.FindChild("grid").GetComponent(typeof(UIGrid)) as UIGrid);
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public static GlobalLeaderBoardPanel GetInstance(){
		return _instance;
	}

	public void ConstructLeaderBoard(){
		// The count is read once before the loop. Destroy only takes effect at the end of the
		// frame, so GetChild(i) still sees every old row while the loop runs.
		int ccount = grid.transform.childCount;
		for(int i=0; i<ccount; i++){
			Destroy(grid.transform.GetChild(i).gameObject);
		}
		// Destroyed rows would stay attached until the frame ends. Detaching them empties the grid
		// right away, so the Reposition below and the final one lay out only the new rows.
		grid.transform.DetachChildren();
		grid.Reposition();
		
		GameObject obj;
		UILabel nameLabel;
		UILabel priceLabel;
		UISprite iconSprite;
		UISprite bookSprite;
		
		{///////////////////////////////////////////
			// The first row is a placeholder. Price, icon and bookmark are hidden with alpha 0,
			// and the name label may wrap to two lines.
			obj = Instantiate(adsItemPrefab) as GameObject;
			nameLabel = (obj.transform.FindChild("Name-Label").GetComponent(typeof(UILabel)) as UILabel);
			priceLabel = (obj.transform.FindChild("Price-Label").GetComponent(typeof(UILabel)) as UILabel);
			iconSprite = (obj.transform.FindChild("App-Icon").GetComponent(typeof(UISprite)) as UISprite);
			bookSprite = (obj.transform.FindChild("App-bookmark").GetComponent(typeof(UISprite)) as UISprite);
			
			// The row is parented to the grid, then its scale and position are reset, so it lines
			// up in the grid's own space until Reposition places it.
			obj.transform.parent = grid.transform;
			obj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			obj.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
			
			nameLabel.text = "LOADING... LEADBOARD...";
			nameLabel.maxLineCount = 2;
			priceLabel.alpha = 0;
			iconSprite.alpha = 0;
			bookSprite.alpha = 0;
		}
		
		/////////////////////////////////////////////
		{
			// Each app row repeats the same steps: find four children by name, parent and reset
			// the row, set its text and sprite names, then give its AdsAppClick an id. A missing
			// child name makes the GetComponent call on it throw.
			obj = Instantiate(adsItemPrefab) as GameObject;
			nameLabel = (obj.transform.FindChild("Name-Label").GetComponent(typeof(UILabel)) as UILabel);
			priceLabel = (obj.transform.FindChild("Price-Label").GetComponent(typeof(UILabel)) as UILabel);
			iconSprite = (obj.transform.FindChild("App-Icon").GetComponent(typeof(UISprite)) as UISprite);
			bookSprite = (obj.transform.FindChild("App-bookmark").GetComponent(typeof(UISprite)) as UISprite);
			
			obj.transform.parent = grid.transform;
			obj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			obj.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
			
			// This row uses app id 6, while the later rows use ids 1 to 5 in order. The id does
			// not follow the row's position.
			nameLabel.text = "Hex Maze";
			priceLabel.text = "[FREE]";
			iconSprite.spriteName = "hex maze";
			bookSprite.spriteName = "new arrival";
			
			(obj.GetComponent(typeof(AdsAppClick)) as AdsAppClick).SetAppID(6);
		}
		
		/////////////////////////////////////////////
		{
			obj = Instantiate(adsItemPrefab) as GameObject;
			nameLabel = (obj.transform.FindChild("Name-Label").GetComponent(typeof(UILabel)) as UILabel);
			priceLabel = (obj.transform.FindChild("Price-Label").GetComponent(typeof(UILabel)) as UILabel);
			iconSprite = (obj.transform.FindChild("App-Icon").GetComponent(typeof(UISprite)) as UISprite);
			bookSprite = (obj.transform.FindChild("App-bookmark").GetComponent(typeof(UISprite)) as UISprite);
			
			obj.transform.parent = grid.transform;
			obj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			obj.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
			
			nameLabel.text = "Pop Stone";
			priceLabel.text = "[FREE]";
			iconSprite.spriteName = "pop stone";
			bookSprite.spriteName = "free";
			
			(obj.GetComponent(typeof(AdsAppClick)) as AdsAppClick).SetAppID(1);
		}
		
		/////////////////////////////////////////////
		{
			obj = Instantiate(adsItemPrefab) as GameObject;
			nameLabel = (obj.transform.FindChild("Name-Label").GetComponent(typeof(UILabel)) as UILabel);
			priceLabel = (obj.transform.FindChild("Price-Label").GetComponent(typeof(UILabel)) as UILabel);
			iconSprite = (obj.transform.FindChild("App-Icon").GetComponent(typeof(UISprite)) as UISprite);
			bookSprite = (obj.transform.FindChild("App-bookmark").GetComponent(typeof(UISprite)) as UISprite);
			
			obj.transform.parent = grid.transform;
			obj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			obj.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
			
			// Price and bookmark are plain strings and sprite names, so this text shows exactly as
			// written.
			nameLabel.text = "Pop Star HD FULL";
			priceLabel.text = "[$0.99]";
			iconSprite.spriteName = "pop star";
			bookSprite.spriteName = "hot";
			
			(obj.GetComponent(typeof(AdsAppClick)) as AdsAppClick).SetAppID(2);
		}
		
		/////////////////////////////////////////////
		{
			obj = Instantiate(adsItemPrefab) as GameObject;
			nameLabel = (obj.transform.FindChild("Name-Label").GetComponent(typeof(UILabel)) as UILabel);
			priceLabel = (obj.transform.FindChild("Price-Label").GetComponent(typeof(UILabel)) as UILabel);
			iconSprite = (obj.transform.FindChild("App-Icon").GetComponent(typeof(UISprite)) as UISprite);
			bookSprite = (obj.transform.FindChild("App-bookmark").GetComponent(typeof(UISprite)) as UISprite);
			
			obj.transform.parent = grid.transform;
			obj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			obj.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
			
			nameLabel.text = "Galactic Gem";
			priceLabel.text = "[FREE]";
			iconSprite.spriteName = "galactic gem";
			bookSprite.spriteName = "new arrival";

			(obj.GetComponent(typeof(AdsAppClick)) as AdsAppClick).SetAppID(3);
		}

		/////////////////////////////////////////////
		{
			obj = Instantiate(adsItemPrefab) as GameObject;
			nameLabel = (obj.transform.FindChild("Name-Label").GetComponent(typeof(UILabel)) as UILabel);
			priceLabel = (obj.transform.FindChild("Price-Label").GetComponent(typeof(UILabel)) as UILabel);
			iconSprite = (obj.transform.FindChild("App-Icon").GetComponent(typeof(UISprite)) as UISprite);
			bookSprite = (obj.transform.FindChild("App-bookmark").GetComponent(typeof(UISprite)) as UISprite);
			
			obj.transform.parent = grid.transform;
			obj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			obj.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
			
			nameLabel.text = "Super Jewels Quest";
			priceLabel.text = "[FREE]";
			iconSprite.spriteName = "super jewels quest";
			bookSprite.spriteName = "free";
			
			(obj.GetComponent(typeof(AdsAppClick)) as AdsAppClick).SetAppID(4);
		}

		/////////////////////////////////////////////
		{
			obj = Instantiate(adsItemPrefab) as GameObject;
			nameLabel = (obj.transform.FindChild("Name-Label").GetComponent(typeof(UILabel)) as UILabel);
			priceLabel = (obj.transform.FindChild("Price-Label").GetComponent(typeof(UILabel)) as UILabel);
			iconSprite = (obj.transform.FindChild("App-Icon").GetComponent(typeof(UISprite)) as UISprite);
			bookSprite = (obj.transform.FindChild("App-bookmark").GetComponent(typeof(UISprite)) as UISprite);
			
			obj.transform.parent = grid.transform;
			obj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			obj.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
			
			nameLabel.text = "JewelsQuest!";
			priceLabel.text = "[$0.99]";
			iconSprite.spriteName = "jewelsquest";
			bookSprite.spriteName = "hot";
			
			(obj.GetComponent(typeof(AdsAppClick)) as AdsAppClick).SetAppID(5);
		}

		// Puts all seven rows in order. Without this call, every row would stay at the local
		// origin set above.
		grid.Reposition();
	}
}
