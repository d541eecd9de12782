/*
 * Spawns flocks one after another for the current session. NewSession builds the single instance
 * and queues the first spawn. Each SpawnNewFlock places one flock, picks its prefab through
 * selectName from the accumulated progress, and queues the next call.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using CielaSpike;

public class GameHelper
{
	public static GameHelper instance;
	public Shaker shaker;
	public Camera cam;
	/// <summary>
	/// Index order follows progress, so later entries come up as the session goes on; a name
	/// repeated in a row covers several progress values.
	/// </summary>
	string[] flockNames = new string[] { "flock_lv1_01", "flock_lv1_01"
	,"flock_lv1_02","flock_lv1_02", "flock_lv1_03", "flock_lv1_03"
	,"flock_lv2_01", "flock_lv4_01", "flock_lv2_01"
	,"flock_lv2_02", "flock_lv1_02", "flock_lv2_02"
	,"flock_lv2_03", "flock_lv4_01", "flock_lv2_01"
	,"flock_lv2_03", "flock_lv4_01", "flock_lv1_01"
	,"flock_lv3_01", "flock_lv4_02", "flock_lv2_03"
	,"flock_lv3_01", "flock_lv5_01", "flock_lv3_02", "flock_lv3_02", "flock_lv4_02"
	,"flock_lv3_03", "flock_lv5_02", "flock_lv3_03", "flock_lv3_03"
	,"flock_lv4_01", "flock_lv5_03", "flock_lv3_02"
	,"flock_lv5_03", "flock_lv4_03"
	,"flock_Destroyer" };
	public int numFlocks;
	
	private float progress;
	
	internal static void NewSession()
	{
		instance = new GameHelper();
		instance.Initialize();
		PuppetMaster.WaitToDo(SpawnNewFlock, 260 + instance.numFlocks, "spawnFlocks");
	}
	
	
	public void Initialize()
	{
		instance = this;
	}
	
	static void SpawnNewFlock()
	{
		// The random direction is kept, but its length becomes that of the clamped vector; e.g.
		// (50000, -20000) clamps to (4500, -4500), length about 6364, giving about (5909, -2364).
		Vector3 pos = new Vector2(Random.Range(-1f, 1f), Random.Range(-1f, 1f)) * 100000;
		Vector2 pos2 = pos;
		pos2.x = Mathf.Clamp(pos2.x, -6800f, 4500f);
		pos2.y = Mathf.Clamp(pos2.y, -4500f, 2600f);
		pos = pos.normalized * pos2.magnitude;
		pos.z = 3000;
		
		Puppet pup = Puppet.instantiate("flocks/" + instance.selectName(), pos).GetComponent<Puppet>();
		Flock flock = pup.GetComponentInChildren<Flock>();
		flock.RandomizeChilds();
		
		
		
		// Each wait also adds to progress, e.g. a wait of 300 adds 0.42.
		int wait = 140 + instance.numFlocks * 60 + Random.Range(-200, 200);
		instance.progress += wait * 0.0014f;
		PuppetMaster.WaitToDo(SpawnNewFlock, wait, "spawnFlocks");
		
	}
	
	private string selectName()
	{
		float progBasedObjs = Mathf.Clamp(progress, 0, flockNames.Length - 1);
		// Two offsets, each between -30% and +5% of the clamped progress, pull the pick toward
		// earlier names; e.g. progress 10 gives indices 4 to 11 after rounding.
		progBasedObjs = progBasedObjs
			+ Random.Range(-progBasedObjs*0.3f, progBasedObjs*0.05f)
			+ Random.Range(-progBasedObjs*0.3f, progBasedObjs*0.05f);
		progBasedObjs = Mathf.Round(progBasedObjs);
		
		progBasedObjs = Mathf.Clamp(progBasedObjs, 0, flockNames.Length - 1);
		return flockNames[(int)progBasedObjs];
	}
	
	internal static void EndSession()
	{
		instance = null;
	}
}
