/*
 * Gives each game object lazy, cached access to its own physics components and to the tk2d sprite,
 * animator and renderer found under it. Each property looks the component up on first use and
 * stores it. If the component is missing, the field stays null and every later access searches
 * again. playAnim, via the shared currentAnim field, starts a clip only when the requested name
 * differs from the last one or playAnyway is set.
 */
using UnityEngine;
using PupetMaster;
using tk2dRuntime.TileMap;

public class Base : MonoBehaviour {

	Puppet _pup;
	Transform _trans;
	Collider2D _col;
	Rigidbody2D _rig;
	Renderer _rend;
	tk2dSpriteAnimator _anim;
	tk2dSprite _spr;

	protected string currentAnim;
	Transform _sprTrans;

	/// <summary>
	/// All of these getters share the same pattern: a null check, then a GetComponent or
	/// GetComponentInChildren call whose result is cached.
	/// </summary>
	protected Puppet pup {
		get {
			if (_pup == null)
				_pup = GetComponent<Puppet> ();
			return _pup;
		}
	}

	protected Transform trans {
		get {
			if (_trans == null)
				_trans = GetComponent<Transform> ();
			return _trans;
		}
	}


	public Collider2D col {
		get {
			if (_col == null)
				_col = GetComponent<Collider2D> ();
			return _col;
		}
	}

	public Rigidbody2D rig {
		get {
			if (_rig == null)
				_rig = GetComponent<Rigidbody2D> ();
			return _rig;
		}
	}

	protected Renderer rend {
		get {
			if (_rend == null)
				_rend = GetComponentInChildren<Renderer> ();
			return _rend;
		}
	}

	protected tk2dSpriteAnimator anim {
		get {
			if (_anim == null) {
				_anim = GetComponentInChildren<tk2dSpriteAnimator> ();
			}
			return _anim;
		}
	}

	protected tk2dSprite spr {
		get {
			if (_spr == null)
				_spr = GetComponentInChildren<tk2dSprite>();
			return _spr;
		}
	}

	protected Transform sprTrans {
		get {
			if (_sprTrans == null)
				_sprTrans = GetComponentInChildren<tk2dSprite>().GetComponent<Transform>();
			return _sprTrans;
		}
	}

	/// <summary>
	/// Collision code compares this tag: Flockie sets it to "flockie" in Start, and OnTriggerStay2D
	/// and Projectile only react to that value.
	/// </summary>
	public string colIdentity = "basic";

	/// <summary>
	/// Shares currentAnim with Flockie.playAnimWithTweens, so mixing both changes which calls are
	/// skipped.
	/// </summary>
	public void playAnim(string animation, bool playAnyway = false) {
		if (currentAnim == animation && !playAnyway)
			return;
		currentAnim = animation;
		anim.Play (animation);
	}

}
