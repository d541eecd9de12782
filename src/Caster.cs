/*
 * A ranged Flockie that plays a magic sound on each attack. When its attack animation hits, it
 * launches a projectile toward its current opponent, or toward its own flock if it has none. It
 * comes back from resurrection at half health.
 */
using UnityEngine;

public class Caster : Flockie
{
				void Awake ()
				{
								accelWhenInCombat=0.8f;
				}
				protected override void MakeAnAttack()
				{
		AudioController.Play ("magic");
		base.MakeAnAttack();
				}
				protected override void OnHitAttack (tk2dSpriteAnimator arg1, tk2dSpriteAnimationClip arg2, int arg3)
				{
		Vector2 toShoot=new Vector2();

		if (battlingWith != null) {
		    toShoot = battlingWith.transform.position;
		} else {
		    toShoot = myFlock.transform.position;
		}
	
		Projectile attackOne = Puppet.instantiate ("projectile",transform.position+Vector3.forward*-100).GetComponent<Projectile>();
		// The direction is the raw offset to the aim point, not a normalized vector.
		attackOne.Shoot (toShoot - (Vector2)transform.position);
		attackOne.master = this;
	}
				protected override void ResurrectComplete (tk2dSpriteAnimator arg1, tk2dSpriteAnimationClip arg2)
				{
								base.ResurrectComplete (arg1, arg2);
								curHealth=health*0.5f;
				}
}
