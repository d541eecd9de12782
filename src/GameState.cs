/// <summary>
/// The game states that switch puppets on and off; Default (None) runs in every state.
/// </summary>
public enum GameState
{
	None,
	Multi,
	Play,
	PlayAlternative,
	Title,
	Paused,
	BossIntro,
	BossFight,
	Gameplay = Play,
	Default = None,
}

/// <summary>
/// The loop a PuppetAction runs in: PuppetMaster keeps one list for each of Update, Fixed and Late.
/// </summary>
public enum UpdatePhase
{
	None,
	Update,
	Fixed,
	Late,
	logicStandard = Update,
	FixedUpdate = Fixed,
	LateUpdate = Late,
}

namespace PupetMaster { }
