/*
 * Static entry point that forwards ingame and caller, and runs one-time setup in order: save
 * system, player1 load, UI, GameMaster.
 */
using UnityEngine;

public static class Master 
{
	static bool mandatoryInitialized;
	
	public static bool ingame
	{
		get { return GameMaster.ingame; }
	}
	
	
	public static Caller caller
	{
		get {
			return PuppetMaster.caller;
		}
	}
	
	
	public static void MandatoryInitialize()
	{
		if (mandatoryInitialized) return;
		mandatoryInitialized = true;
        SaveObject.Initialize("_save_");
		SaveObject.Load("player1");
		UI.Initialize();
		GameMaster.Initialize();
	}
}
