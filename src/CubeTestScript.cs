using UnityEngine;

/// <summary>
/// Debug marker on a board tile: writes the tile's row and column on its UILabel.
/// </summary>
public class CubeTestScript : MonoBehaviour {

	public void SetCoordinates(int row, int col){
		UILabel label = GetComponent(typeof(UILabel)) as UILabel;
		label.text = row + "," + col;
	}
}
