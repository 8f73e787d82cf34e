using UnityEngine;
using System.IO;

/// <summary>
/// Stores binary records as files named after the record under Application.persistentDataPath.
/// </summary>
public static class DataManager {

	/// <summary>
	/// Returns an empty array, never null, when the record has not been saved yet.
	/// </summary>
	public static byte[] loadRecord(string name) {
		string path = Path.Combine(Application.persistentDataPath, name);
		if (!File.Exists(path)) {
			return new byte[0];
		}
		return File.ReadAllBytes(path);
	}

	public static void saveRecord(string name, byte[] data) {
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllBytes(Path.Combine(Application.persistentDataPath, name), data);
	}
}
