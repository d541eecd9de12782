// The game rules the jobs rest on, in-process through the game's own classes on the engine
// stand-in, in the host's Gameplay level and with its prefabs. The spawner is stopped, so only the
// flocks a test places take part; each test ends the session it began.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Checks single game rules in-process. The constructor loads Gameplay, cancels the pending
/// spawnFlocks call, runs two frames so the player's flock exists, and then captures console
/// output. Dispose closes the level's pages, ends the session, runs one frame and fails on any
/// captured "Error:". Tests place enemy flock prefabs with Enemy, freeze steering with Hold, and
/// read a unit's private current health and the per-name sound counts. Private members of Flockie,
/// Caster, FlockieTitan and GameHelper are reached by reflection, so renaming them breaks these
/// tests at run time rather than at compile time.
/// </summary>
public class GameRules : IDisposable {
	const BindingFlags Hidden = BindingFlags.Instance | BindingFlags.NonPublic;

	/// <summary>A fresh Gameplay level in the Play state: the player's five units, numMax 10.</summary>
	readonly MyFlock mine;
	/// <summary>
	/// Console.Out is kept at construction, before any SetOut, so that Dispose can put it back.
	/// </summary>
	readonly TextWriter console = Console.Out;
	readonly StringWriter printed = new StringWriter();

	public GameRules() {
		World.Register();
		Assert.NotNull(UI.instance);
		// This is cleared before the load, so a flag left true by an earlier test does not carry
		// into this level.
		GameMaster.ingame = false;
		Engine.LoadLevel("Gameplay");
		// The spawner's pending call is cancelled right after the load and before any frame runs,
		// so no enemy flock appears unless a test places one.
		PuppetMaster.CancelWaitToDo("spawnFlocks");
		Frames(2);
		mine = MyFlock.instance;
		// Capture starts only after setup, so anything printed while loading is not checked for
		// errors.
		Console.SetOut(printed);
	}

	public void Dispose() {
		// The console is restored and the log is read before the session ends, so what EndSession
		// prints is not part of the error check.
		Console.SetOut(console);
		string logged = printed.ToString();
		foreach (string page in new[] { "hud", "clickToMove", "RightClickToNecromance" }) {
			UI.GetPage(page).Close(true);
		}
		GameMaster.EndSession();
		Frames(1);
		Assert.DoesNotContain("Error:", logged);
	}

	static void Frames(int count) {
		while (count-- > 0) {
			Engine.Frame();
		}
	}

	/// <summary>An enemy flock prefab placed there, its units started.</summary>
	static Flock Enemy(string name, Vector3 at) {
		// The cast fails if the resource under flocks/ is missing or is not a GameObject. The
		// frame after placement lets the units start.
		GameObject root = (GameObject)Object.Instantiate(Resources.Load("flocks/" + name));
		root.transform.position = at;
		Frames(1);
		return root.GetComponentInChildren<Flock>();
	}

	/// <summary>Stops the flocks steering their units, so that only what a test does moves them.</summary>
	static void Hold(params Flock[] flocks) {
		foreach (Flock flock in flocks) {
			// Pausing the flock's Puppet stops its steering, and zeroing each velocity stops any
			// motion already under way.
			flock.GetComponent<Puppet>().Pause();
			foreach (Flockie unit in flock.flockies) {
				unit.rig.velocity = Vector2.zero;
			}
		}
	}

	static float Health(Flockie unit) {
		// The private curHealth is the current value, while health is the unit's starting value:
		// an attack of health/2 leaves curHealth at health/2.
		return (float)typeof(Flockie).GetField("curHealth", Hidden).GetValue(unit);
	}

	static int Sounds(string name) {
		int count;
		// TryGetValue leaves count at 0 for a name never played, so a before-and-after difference
		// works even for a sound's first play.
		AudioController.sounds.TryGetValue(name, out count);
		return count;
	}

	[Fact]
	public void AHitTakesTheAttackPushesAwayAndKillsAtZero() {
		Flock enemy = Enemy("flock_lv1_01", new Vector3(3000, 3000, 0));
		Flockie victim = enemy.flockies[0], hurter = mine.flockies[0];
		int kills = Sounds("kill"), deaths = Sounds("die");
		// With an attack of half the victim's health, the first hit leaves half and the second
		// reaches zero and kills.
		hurter.attack = victim.health / 2;
		victim.GetHitBy(hurter);
		Assert.Equal(victim.health / 2, Health(victim));
		Assert.Equal(new Color(1, .5f, .5f, 1), victim.GetComponentInChildren<tk2dSprite>().color);
		// The knockback is twice the hurter's expulsion along the line from hurter to victim. It
		// is checked to three decimal places.
		Vector2 away = (victim.rig.position - hurter.rig.position).normalized * hurter.expulsion * 2;
		Assert.Equal(away.x, victim.rig.velocity.x, 3);
		Assert.Equal(away.y, victim.rig.velocity.y, 3);
		Assert.Same(hurter, victim.battlingWith);
		Assert.Contains(victim, enemy.flockies);

		victim.GetHitBy(hurter);
		Assert.DoesNotContain(victim, enemy.flockies);
		Assert.Contains(victim, enemy.deadOnes);
		Assert.Equal(kills + 1, Sounds("kill"));

		// The player's units are gone for good, and the HUD fill follows.
		Flockie mineLost = mine.flockies[1];
		victim = enemy.flockies[0];
		// An attack equal to the full health kills in one hit.
		victim.attack = mineLost.health;
		mineLost.GetHitBy(victim);
		Assert.DoesNotContain(mineLost, mine.flockies);
		Assert.Equal(deaths + 1, Sounds("die"));
		// Four units are left of numMax 10, so the clip width is 0.4.
		Assert.Equal(0.4f, UI.GetPage("hud").GetComponentInChildren<tk2dClippedSprite>().clipTopRight.x, 3);
		Frames(60);
		// Sixty frames later the lost unit's object has been destroyed, so its bool conversion is
		// false.
		Assert.False(mineLost);
	}

	/// <summary>An enemy flock of those healths, all killed by the player's first unit.</summary>
	Flock Wiped(params float[] healths) {
		Flock beaten = Enemy("flock_lv1_01", new Vector3(3000, 3000, 0));
		Flockie[] units = beaten.flockies.ToArray();
		// An attack of 1000 is above every health these tests pass, so each hit kills.
		mine.flockies[0].attack = 1000;
		for (int i = 0; i < units.Length; i++) {
			// healths needs an entry for every unit in the prefab, or this indexing throws.
			units[i].health = healths[i];
			units[i].GetHitBy(mine.flockies[0]);
		}
		Frames(2);
		return beaten;
	}

	[Fact]
	public void AWipedFlockAwaitsWithItsDeadABouncingMarkerAndThePrompt() {
		Flock beaten = Wiped(65, 65, 65, 65, 65);
		Assert.Equal(new[] { beaten }, Flock.deadFlocks);
		Assert.Equal(5, beaten.deadOnes.Count);
		Assert.True(UI.GetPage("RightClickToNecromance").isOpen);
		// The marker is the NecromanceMe placed 50 above the last dead unit and at z -100 from it,
		// matched within a distance of 1.
		Vector3 over = beaten.deadOnes.Last().transform.position + new Vector3(0, 50, -100);
		Transform marker = Engine.Roots.SelectMany(r => r.GetComponentsInChildren<NecromanceMe>())
			.Single(m => (m.transform.position - over).magnitude < 1).transform.FindChild("ui_tuto_clicktonecro");
		// This records 70 frames of the marker's height. It peaks between 30 and 34, and after the
		// peak it drops back to 0, to one decimal.
		float[] heights = Enumerable.Range(0, 70).Select(i => { Frames(1); return marker.localPosition.y; }).ToArray();
		Assert.InRange(heights.Max(), 30, 34);
		Assert.Equal(0, heights.Skip(heights.ToList().IndexOf(heights.Max())).Min(), 1);
	}

	[Fact]
	public void AWipedFlockLeftUnraisedLeavesTheListWhenTheSessionEnds() {
		Wiped(65, 65, 65, 65, 65);
		// Ending the session with the flock still unraised is enough to empty the dead-flock list.
		GameMaster.EndSession();
		Frames(1);
		Assert.Empty(Flock.deadFlocks);
	}

	[Fact]
	public void NecromanceRaisesTheHealthiestDeadWhileThereIsRoomAndDestroysTheRest() {
		Flock beaten = Wiped(30, 80, 50, 70, 20);
		Flockie[] dead = beaten.deadOnes.ToArray();
		// Five units under a maximum of 7 leave room for two. The dead with 80 and 70 health
		// (indexes 1 and 3) are raised, highest first, and the others are destroyed.
		mine.numMax = 7;
		Flock.Necromance();
		// Raised, they no longer fight the unit that killed them.
		Assert.Null(dead[1].battlingWith);
		Frames(60);
		Assert.Empty(Flock.deadFlocks);
		Assert.False(beaten);
		Assert.Equal(new[] { dead[1], dead[3] }, mine.flockies.Skip(5).OrderBy(f => -f.health));
		Assert.False(dead[0] || dead[2] || dead[4]);
	}

	[Fact]
	public void TheFlockChosenStaysInTheListAndFollowsProgress() {
		GameHelper helper = new GameHelper();
		string[] names = (string[])typeof(GameHelper).GetField("flockNames", Hidden).GetValue(helper);
		FieldInfo progress = typeof(GameHelper).GetField("progress", Hidden);
		MethodInfo select = typeof(GameHelper).GetMethod("selectName", Hidden);
		for (int i = 0; i < 50; i++) {
			Assert.Equal(names[0], select.Invoke(helper, null));
		}
		progress.SetValue(helper, 1000f);
		// At progress 0, fifty draws all give the first name. At 1000, all 200 draws come from the
		// 15th name on, include the last, and are not all the last.
		string[] chosen = Enumerable.Range(0, 200).Select(i => (string)select.Invoke(helper, null)).ToArray();
		Assert.All(chosen, name => Assert.Contains(name, names.Skip(14)));
		Assert.Contains(names[names.Length - 1], chosen);
		Assert.Contains(chosen, name => name != names[names.Length - 1]);
	}

	[Fact]
	public void ACastersProjectileHitsOnlyTheOtherSideOncePerUnit() {
		// flock_lv2_01: a caster at the flock's right, the other units round it at 160.
		Flock enemy = Enemy("flock_lv2_01", new Vector3(600, 0, 0));
		Hold(enemy, mine);
		Caster caster = (Caster)enemy.flockies.Single(f => f is Caster);
		// The target is the player's rightmost unit, the one nearest the enemy placed at x 600.
		Flockie target = mine.flockies.OrderBy(f => -f.transform.position.x).First();
		caster.battlingWith = target;
		// OnHitAttack is invoked directly with null, null and 0 arguments to fire at once.
		typeof(Caster).GetMethod("OnHitAttack", Hidden).Invoke(caster, new object[] { null, null, 0 });
		Frames(30);
		Assert.Equal(target.health - caster.attack, Health(target));
		// The target loses exactly one attack, the other player units lose at most one, and no
		// enemy unit loses any.
		Assert.All(mine.flockies, f => Assert.Contains(Health(f), new[] { f.health, f.health - caster.attack }));
		Assert.All(enemy.flockies, f => Assert.Equal(f.health, Health(f)));
	}

	[Fact]
	public void ATitansExplosionHitsTheOtherSideOnceAndShakesTheCamera() {
		// flock_lv4_01: a titan at the flock's right, the other units round it at 160.
		Flock enemy = Enemy("flock_lv4_01", new Vector3(-100, 300, 0));
		Hold(enemy, mine);
		FlockieTitan titan = (FlockieTitan)enemy.flockies.Single(f => f is FlockieTitan);
		int explosions = Sounds("explosion");
		typeof(FlockieTitan).GetMethod("OnHitAttack", Hidden).Invoke(titan, new object[] { null, null, 0 });
		Frames(3);
		// By the third frame the shaker has moved off zero. By frame 13 one explosion has sounded,
		// and each player unit has lost exactly one attack.
		Assert.NotEqual(Vector3.zero, GameHelper.instance.shaker.transform.localPosition);
		Frames(10);
		Assert.Equal(explosions + 1, Sounds("explosion"));
		Assert.All(enemy.flockies, f => Assert.Equal(f.health, Health(f)));
		Assert.All(mine.flockies, f => Assert.Equal(f.health - titan.attack, Health(f)));
	}

	[Fact]
	public void OnlyTheOtherSideIsFoughtAndTheEnemyClosesIn() {
		Flock one = Enemy("flock_lv1_01", new Vector3(3000, 3000, 0));
		Flock other = Enemy("flock_lv1_01", new Vector3(3100, 3000, 0));
		Flock near = Enemy("flock_lv1_01", new Vector3(0, 400, 0));
		Frames(2);
		// The two far flocks, 100 apart, do not fight each other, while the flock at (0, 400)
		// engages the player's units within two frames.
		Assert.All(one.flockies.Concat(other.flockies), f => Assert.Null(f.battlingWith));
		Assert.Contains(near.flockies, f => mine.flockies.Contains(f.battlingWith));
		Frames(1);
		Vector2 at = near.transform.position, toMine = (Vector2)mine.transform.position - at;
		// A frame later the near flock's target is 320 from its own position toward the player's
		// flock, within 10.
		Assert.True((near.target - at - toMine.normalized * 320).magnitude < 10);
	}

	[Fact]
	public void RandomThinningRemovesFewerThanHalf() {
		GameObject prefab = (GameObject)Resources.Load("flocks/flock_lv1_01");
		int count = prefab.GetComponentsInChildren<Flockie>().Length;
		GameObject[] spawned = new GameObject[100];
		// As the spawner does, inside a frame.
		PuppetMaster.WaitToDo(() => {
			for (int i = 0; i < spawned.Length; i++) {
				spawned[i] = (GameObject)Object.Instantiate(prefab);
				spawned[i].transform.position = new Vector3(3000 + i * 1000, 3000, 0);
				spawned[i].GetComponentInChildren<Flock>().RandomizeChilds();
			}
		}, 1);
		Frames(3);
		int[] left = spawned.Select(r => r.GetComponentsInChildren<Flockie>().Length).ToArray();
		// The bound uses integer division, so for 5 units it is 2 and at most one unit may be
		// removed. At least one of the 100 copies must have lost some unit.
		Assert.All(left, n => Assert.True(count - n < count / 2));
		Assert.Contains(left, n => n < count);
	}
}
