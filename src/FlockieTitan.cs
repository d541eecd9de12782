/*
 * Turns a flockie into a titan whose attack event spawns an explosion prefab instead of striking
 * the foe directly. It moves faster in combat (1.06) and returns from resurrection at half health.
 */
using UnityEngine;
using tk2dRuntime.TileMap;
using PowerTools;

public class FlockieTitan : Flockie {
	public GameObject orig;
	public GameObject shatterFx;

	void Awake () {
		accelWhenInCombat = 1.06f;
	}

	protected override void OnHitAttack(tk2dSpriteAnimator arg1, tk2dSpriteAnimationClip arg2, int arg3) {
		AudioController.Play ("explosion");
		var explosion = Puppet.instantiate (orig, transform.position + new Vector3(0, -20, -100)).GetComponent<Explosion>();
		// The explosion gets this unit as its master.
		explosion.master = this;
		Puppet.instantiate (shatterFx, transform.position + new Vector3(0, -20, 10));
	}

	protected override void ResurrectComplete (tk2dSpriteAnimator arg1, tk2dSpriteAnimationClip arg2)
	{
		base.ResurrectComplete (arg1, arg2);
		// This runs after the base method, replacing the full health set in ConvertTo.
		curHealth = health * .5f;
	}

	protected override void MakeAnAttack ()
	{
		// Matches the base MakeAnAttack without the "swords" sound.
		anim.AnimationEventTriggered = OnHitAttack;
		anim.AnimationCompleted = OnFinishedAttack;
		playAnimWithTweens ("attack");
	}
}
