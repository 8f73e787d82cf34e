using UnityEngine;

/// <summary>
/// Shows a number in the UILabel on the same object. SetNumber counts the shown number to the
/// new value over a few frames; SetNumberIm shows it at once.
/// </summary>
public class NumberLabel : MonoBehaviour {
	// A count takes about this many frames, however far it has to go.
	private const int COUNT_FRAMES = 20;

	private UILabel _label;
	private int _shownNumber;
	private int _targetNumber;
	private int _step;

	void Start () {
		FindLabel();
	}

	void Update () {
		if (_shownNumber == _targetNumber) return;

		// The last step is cut short so the count stops exactly on the target.
		if (Mathf.Abs(_targetNumber - _shownNumber) <= _step) {
			_shownNumber = _targetNumber;
		}else if (_shownNumber < _targetNumber) {
			_shownNumber += _step;
		}else{
			_shownNumber -= _step;
		}
		ShowNumber();
	}

	public void SetNumberIm(int number){
		_targetNumber = number;
		_shownNumber = number;
		ShowNumber();
	}

	public void SetNumber(int number){
		_targetNumber = number;
		_step = Mathf.Abs(_targetNumber - _shownNumber) / COUNT_FRAMES;
		if (_step < 1) {
			_step = 1;
		}
	}

	private void ShowNumber(){
		FindLabel();
		_label.text = _shownNumber.ToString();
	}

	// The label is looked up on first use too, since GameView may set a number before this Start.
	private void FindLabel(){
		if (_label == null) {
			_label = GetComponent(typeof(UILabel)) as UILabel;
		}
	}
}
