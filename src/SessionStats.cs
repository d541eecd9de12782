/*
 * Session data; currentLevel is the scene name that GameMaster.BeginSession loads.
 */
using UnityEngine;

public class SessionStats 
{
	public string currentLevel = "Gameplay";
}
