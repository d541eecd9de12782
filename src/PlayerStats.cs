/*
 * Stats class with no members; GameMaster.Initialize creates a new one on each call.
 */
using UnityEngine;

public class PlayerStats 
{
	
	public PlayerStats()
	{
	}
}
