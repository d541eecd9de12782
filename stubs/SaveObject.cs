// Stand-in for the save plug-in's SaveObject: the game calls Initialize(name), Load(slot) and Save();
// here the save is a plain file named by the name and the slot, in the working folder.
using System.IO;

/// <summary>Load reads the slot's file when there is one; Save writes it back.</summary>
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
