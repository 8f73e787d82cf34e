/// <summary>
/// Holds the current combo count; a wrong move breaks the combo.
/// </summary>
public class ComboManager {
	private static ComboManager _instance;

	private int _combo;

	private ComboManager()
	{
		_combo = 0;
	}

	public static ComboManager GetInstance() {
		if (_instance == null) {
			_instance = new ComboManager();
		}
		return _instance;
	}

	public int GetCombo() {
		return _combo;
	}

	public void Wrong() {
		_combo = 0;
	}
}
