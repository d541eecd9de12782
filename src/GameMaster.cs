/*
 * Static game state and session flow. Initialize creates the stats objects. SessionInitialize sets
 * up puppets for the Gameplay, BossIntro and BossFight states, starts GameHelper and binds the
 * Start button to Pause. Pause saves the current state so that Resume can restore it. EndSession
 * clears ingame, loads the Dummy level and drops the session references.
 */
using UnityEngine;

public static class GameMaster 
{
	public static SessionStats sessionStats;
	public static PlayerStats playerStats;
	

	public static bool ingame;
	public static bool canControl = true;
	
	public static Caller caller;
	public static Puppet allPlaysPuppet;
	
	static GameState lastState;
	
	public static void Initialize()
	{
		caller = PuppetMaster.gameCaller;
		
		sessionStats = new SessionStats();
		playerStats = new PlayerStats();
	}

	public static void BeginSession()
	{	
		Application.LoadLevel(sessionStats.currentLevel);
	}
	
	public static void SessionInitialize()
	{
		// Skipped while a session runs, so repeated calls, such as from each Shaker Awake, do not
		// register the pause control again.
		if(ingame)return;
		
		ingame = true;
        
		
		// Runs GameMaster.Initialize, but only on the first call in the process.
		Master.MandatoryInitialize();
		PuppetMaster.GetStaticPuppet(GameState.Gameplay);
		PuppetMaster.SetPersistCycles(GameState.Gameplay, false);
		PuppetMaster.GetStaticPuppet(GameState.BossIntro);
		PuppetMaster.SetPersistCycles(GameState.BossIntro, false);

		PuppetMaster.GetStaticPuppet(GameState.BossFight);
		PuppetMaster.SetPersistCycles(GameState.BossFight, false);
		
		GameHelper.NewSession();
		
		
		
		PuppetMaster.gameState = GameState.Gameplay;
		
		// The same puppet is shared by all three play states, which keeps the pause control
		// available in each of them.
		allPlaysPuppet = PuppetMaster.SetStaticPuppet("allPlays", false,  GameState.Gameplay ,GameState.BossIntro, GameState.BossFight);
		
		allPlaysPuppet.RegisterControl(InputPhase.InUpdate, ControllerButton.Start, Pause, "checkPause", 30, 15);
		
		Master.caller.Call ("BeginSession");
		
	}
	
	public static void Pause()
	{
		if (!canControl) return;
		Master.caller.Call ("PauseGame");
		lastState = PuppetMaster.gameState;
		PuppetMaster.gameState = GameState.Paused;
	}
	public static void Resume()
	{
		// Does nothing unless the game is paused, so a second Resume cannot restore a stale
		// lastState.
		if (PuppetMaster.gameState == GameState.Paused)
		{
			Master.caller.Call ("ResumeGame");
			PuppetMaster.gameState = lastState;
		}
	}
	
	public static void Restart()
	{
		// EndSession clears ingame, which lets the next level's SessionInitialize run again.
		EndSession();
		BeginSession();
	}
	
	public static void EndSession()
	{
		ingame = false;
		Application.LoadLevel("Dummy");
		PuppetMaster.CycleGameplay();
		allPlaysPuppet = null;
		
		GameHelper.EndSession();
	}

	
}
