using UnityEngine;

/// <summary>
/// One beam of a row or column power. GameEngine spawns two beams at a tile centre, one for
/// each way along the row (3 left, 4 right) or the column (1 up, 2 down). The beam runs cell by
/// cell from its tile to the board's edge, destroying each cell it reaches by power, then goes.
/// </summary>
public class CubePowerPieceScript : MonoBehaviour {
	// Frames the beam takes to cross one cell.
	private const int FRAMES_PER_CELL = 3;

	private int _xCo;
	private int _yCo;
	private int _stepX;
	private int _stepY;
	private int _frameIndex;
	private bool _running = false;
	private Vector3 _fromPosition;
	private Vector3 _toPosition;

	/// <summary>
	/// Called right after the beam is placed on its tile centre, so the start cell is read back
	/// from that position: GetCubePosition puts row x at y = (x + 0.5) * tileHeight and column y
	/// at x = (y + 0.5) * tileWidth.
	/// </summary>
	public void SetDirection(int direction){
		GameEngine engine = GameEngine.GetInstance();
		_xCo = Mathf.RoundToInt(transform.localPosition.y / engine.tileHeight - 0.5f);
		_yCo = Mathf.RoundToInt(transform.localPosition.x / engine.tileWidth - 0.5f);

		_stepX = 0;
		_stepY = 0;
		switch (direction) {
		case GameCube.TOUCH_DIRECTION_UP:
			_stepX = 1;
			break;
		case GameCube.TOUCH_DIRECTION_DOWN:
			_stepX = -1;
			break;
		case GameCube.TOUCH_DIRECTION_LEFT:
			_stepY = -1;
			break;
		case GameCube.TOUCH_DIRECTION_RIGHT:
			_stepY = 1;
			break;
		default:
			// Any other value has no way to go.
			Destroy(gameObject);
			return;
		}

		// The start cell is not hit: after a drawn line it is the line's last fruit, which the
		// line's own destroy loop clears and scores.
		StartNextCell();
		_running = true;
	}

	void Update () {
		if (!_running) return;

		_frameIndex++;
		transform.localPosition = Vector3.Lerp(_fromPosition, _toPosition, (float)_frameIndex / FRAMES_PER_CELL);
		if (_frameIndex < FRAMES_PER_CELL) return;

		_xCo += _stepX;
		_yCo += _stepY;
		if (!OnBoard(_xCo, _yCo)) {
			// Past the edge: the beam has crossed the whole row or column.
			_running = false;
			Destroy(gameObject);
			return;
		}
		GameEngine.GetInstance().DestroyCubeByPower(_xCo, _yCo);
		StartNextCell();
	}

	private void StartNextCell(){
		_frameIndex = 0;
		_fromPosition = transform.localPosition;
		_toPosition = GameEngine.GetInstance().GetCubePosition(_xCo + _stepX, _yCo + _stepY);
	}

	private bool OnBoard(int xCo, int yCo){
		return xCo >= 0 && xCo < GameEngine.GetInstance().row && yCo >= 0 && yCo < GameEngine.GetInstance().colum;
	}
}
