using System.IO;

/// <summary>
/// The save file: Initialize names it, Load reads a slot's file (name + slot, in the working folder)
/// when there is one, Save writes it back.
/// </summary>
public static class SaveObject
{
	static string saveName;
	static string slot;
	static string data = string.Empty;

	public static void Initialize(string name, object defaults = null)
	{
		saveName = name;
	}

	public static void Load(string slotName)
	{
		slot = slotName;
		string path = saveName + slot;
		data = File.Exists(path) ? File.ReadAllText(path) : string.Empty;
	}

	public static void Save()
	{
		File.WriteAllText(saveName + slot, data);
	}
}
