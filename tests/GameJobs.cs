// The game's jobs, one short test each, played through the host as a player would. The random
// seed is fixed, so every run replays alike and the frames below are where things happen.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Each test runs the game through HostRun.Run with a script of commands such as wait, click, press
/// and show, then checks the printed output. Shows fails on any "Error:" anywhere in that output
/// before splitting it into the shown texts. Line and Numbers pull one line, or the integers in it,
/// out of a shown text. Play waits on the title screen and clicks its start button, so scripts that
/// begin with it are in the Gameplay level. Expectations compare successive shows by index, so the
/// order of show commands in a script decides what each index holds.
/// </summary>
public class GameJobs {
	/// <summary>
	/// Forty frames is the wait after which the title test already sees the Title page, so
	/// title_start is there to be clicked.
	/// </summary>
	const string Play = "wait 40\nclick title_start";
	/// <summary>Frames from the click on title_start until the first game over has shown Die.</summary>
	const string UntilGameOver = "wait 2460";

	static List<string> Shows(string output) {
		// The check covers the whole output, so an error logged between two show commands still
		// fails the test.
		Assert.DoesNotContain("Error:", output);
		return HostRun.Shows(output);
	}

	static string Line(string show, string start) {
		// First throws when no line begins with start, failing the test rather than yielding null.
		// The match is by prefix, so a start of "flock " with its space skips the "my flock" line.
		return show.Split('\n').First(l => l.StartsWith(start));
	}

	/// <summary>The numbers in the line that begins so.</summary>
	static float[] Numbers(string show, string start) {
		// Only runs of digits with an optional minus sign are read, so a line "a: 5 at (12, -3)"
		// gives 5, 12, -3. A decimal such as 0.30 would come out as two numbers, 0 and 30.
		return Regex.Matches(Line(show, start), @"-?\d+").Select(m => float.Parse(m.Value)).ToArray();
	}

	[Fact]
	public void TheTitleScreenOpensThroughTheTransitionWithTheTitleMusic() {
		// The first show comes before any wait, while the transition page is still up. The output
		// starts with the title music line, ahead of anything a command prints.
		string output = HostRun.Run("show", "wait 40", "show");
		List<string> shows = Shows(output);
		Assert.StartsWith("music: Vanquished", output);
		Assert.Equal("pages: Transition", Line(shows[0], "pages"));
		Assert.Contains("state Title  music Vanquished", shows[1]);
		Assert.Equal("pages: Title", Line(shows[1], "pages"));
	}

	[Fact]
	public void PlayLoadsGameplayWithHudPromptMusicAndACameraOnTheFlock() {
		// shows[0] is 20 frames after the click, shows[1] is 40 frames later, and shows[2] comes
		// right after the click-to-move prompt is closed.
		List<string> shows = Shows(HostRun.Run(Play, "wait 20", "show", "wait 40", "show", "click click_close", "show"));
		Assert.Contains("level Gameplay  state Play  music Dungeon", shows[0]);
		Assert.Equal("pages: hud, clickToMove", Line(shows[0], "pages"));
		Assert.Equal("pages: hud", Line(shows[2], "pages"));
		Assert.Contains("my flock: 5 units", shows[0]);
		// The third number, the flock's vertical position by the camera check below, differs
		// between the first two shows, so the flock moves with no input given.
		Assert.NotEqual(Numbers(shows[0], "my flock")[2], Numbers(shows[1], "my flock")[2]);
		foreach (string show in shows) {
			float[] flock = Numbers(show, "my flock"), cam = Numbers(show, "camera");
			// In every show the camera is at the flock's x and 500 below its y, including after
			// the flock has moved.
			Assert.Equal(new float[] { flock[1], flock[2] - 500 }, cam);
		}
	}

	[Fact]
	public void TheFlockRunsToTheHeldMouseAndStopsOnRelease() {
		List<string> shows = Shows(HostRun.Run(Play, "wait 60", "show", "press 1500 800", "wait 60", "show", "release", "wait 60", "show"));
		float[] before = Numbers(shows[0], "my flock"), cam = Numbers(shows[0], "camera");
		float[] running = Numbers(shows[1], "my flock"), stopped = Numbers(shows[2], "my flock");
		// The target is the pressed screen point in the world: the camera's centre plus the offset.
		Assert.Equal(new float[] { cam[0] + 540, cam[1] + 260 }, running.Skip(3).ToArray());
		// Against the first show, the flock went more than 200 to the right and down in y, toward
		// the pressed point.
		Assert.True(running[1] - before[1] > 200 && running[2] < before[2]);
		// Sixty frames after the release the whole line, target included, is unchanged, so the
		// flock stopped where it was.
		Assert.Equal(running, stopped);
	}

	[Fact]
	public void EnemyFlocksSpawnThinnedWanderAndGrowStronger() {
		List<string> shows = Shows(HostRun.Run(Play, "wait 300", "show", "wait 300", "show", "wait 2000", "show"));
		string first = Line(shows[0], "flock ");
		Assert.StartsWith("flock flock_lv1_01: 4 units, 0 dead at ", first);
		// The first flock's "at (...)" position text no longer appears 300 frames later, so that
		// flock has moved.
		Assert.DoesNotContain(Regex.Match(first, @"at \(.*?\)").Value, shows[1]);
		// Two lines now name flock_lv1_01, so a second flock of that kind has spawned.
		Assert.Equal(2, Regex.Matches(shows[1], "flock flock_lv1_01").Count);
		Assert.Matches("flock flock_lv1_02: \\d+ units", shows[2]);
	}

	[Fact]
	public void UnitsFightOnTheirOwnWithSoundsAndLosses() {
		string show = Shows(HostRun.Run(Play, "wait 1200", "show")).Single();
		Assert.Matches(@"sounds: swords \d+, die 2, kill 2", show);
		// Three units left, out of a maximum of 10, give the HUD fill 0.30.
		Assert.Contains("hud fill 0.30", show);
		Assert.Contains("my flock: 3 units", show);
	}

	[Fact]
	public void AWipedFlockLeavesItsDeadAndARightClickRaisesThem() {
		List<string> shows = Shows(HostRun.Run(Play, "wait 1500", "show", "rightclick", "wait 60", "show"));
		Assert.Contains("RightClickToNecromance", Line(shows[0], "pages"));
		Assert.Contains(": 0 units, 6 dead", shows[0]);
		Assert.Contains("my flock: 3 units", shows[0]);
		Assert.Equal("pages: hud, clickToMove", Line(shows[1], "pages"));
		Assert.Contains("summon 1", shows[1]);
		Assert.DoesNotContain(": 0 units, 6 dead", shows[1]);
		// Eight units give the fill 0.80, which is the same units-over-10 rule.
		Assert.Contains("my flock: 8 units", shows[1]);
		Assert.Contains("hud fill 0.80", shows[1]);
	}

	[Fact]
	public void GameOverWhenTheFlockIsGone() {
		string output = HostRun.Run(Play, UntilGameOver, "show");
		string show = Shows(output).Single();
		// The regex needs the stop line directly followed by the game-over music line, with
		// nothing printed between them.
		Assert.Matches(@"music stopped\nmusic: GameOver\n", output);
		Assert.Contains("my flock: 0 units", show);
		Assert.Contains("music GameOver", show);
		Assert.Equal("pages: Die", Line(show, "pages"));
	}

	[Fact]
	public void PauseFreezesTheWorldUntilResumed() {
		List<string> shows = Shows(HostRun.Run(Play, "wait 300", "press 1500 800", "button Start 1", "show", "wait 60", "show",
			"click pause_resume", "wait 30", "show", "click hud_pause", "show"));
		Assert.Contains("state Paused", shows[0]);
		Assert.Contains("sc_pause", Line(shows[0], "pages"));
		// Everything from the sounds line to the end must match across 60 paused frames, so
		// nothing played or changed there while paused.
		Assert.Equal(shows[0].Substring(shows[0].IndexOf("sounds")), shows[1].Substring(shows[1].IndexOf("sounds")));
		Assert.Contains("state Play", shows[2]);
		Assert.DoesNotContain("sc_pause", shows[2]);
		// Thirty frames after resuming, the flock line differs from its paused value. The click on
		// hud_pause then pauses the game a second time.
		Assert.NotEqual(Line(shows[1], "my flock"), Line(shows[2], "my flock"));
		Assert.Contains("state Paused", shows[3]);
		Assert.Contains("sc_pause", Line(shows[3], "pages"));
	}

	[Fact]
	public void BackToTitleEndGameAndRestart() {
		string output = HostRun.Run(Play, UntilGameOver, "click die_title", "wait 60", "show", "rightclick",
			"click title_start", "wait 700", "show", "wait 2700", "click die_end", "wait 10", "show", "click die_restart", "wait 60", "show");
		List<string> shows = Shows(output);
		// Leaving the die page for the title loads the Dummy level with the Title page open.
		Assert.Contains("level Dummy", shows[0]);
		Assert.Equal("pages: Title", Line(shows[0], "pages"));
		Assert.Contains("level Gameplay  state Play  music Dungeon", shows[1]);
		Assert.StartsWith("pages: hud, clickToMove", Line(shows[1], "pages"));
		Assert.Contains("my flock: 5 units", shows[1]);
		Assert.Contains("flock flock_", shows[1]);
		Assert.Contains("level Dummy", shows[2]);
		Assert.Equal("pages: Die", Line(shows[2], "pages"));
		Assert.Contains("level Gameplay  state Play", shows[3]);
		Assert.Contains("my flock: 5 units", shows[3]);
		// A restart gives a fresh level: five units and, 60 frames in, no enemy flock line yet.
		Assert.DoesNotContain("flock flock_", shows[3]);
	}

	[Fact]
	public void TheDebriefOpensInsideDieAndClosesWithItsButton() {
		List<string> shows = Shows(HostRun.Run(Play, UntilGameOver, "click die_debrief", "wait 28", "show", "wait 2", "show", "click debrief_close", "show"));
		// Twenty-eight frames after die_debrief the debrief page is not open yet. Two frames more
		// and it is listed after Die.
		Assert.Equal("pages: Die", Line(shows[0], "pages"));
		Assert.Equal("pages: Die, sc_debrief", Line(shows[1], "pages"));
		Assert.Equal("pages: Die", Line(shows[2], "pages"));
	}

	[Fact]
	public void EscapeQuits() {
		string output = HostRun.Run("wait 40", "key Escape", "show");
		// The run's output ends with the echoed Escape command followed by quit, so no show output
		// comes after it.
		Assert.EndsWith("> key Escape\nquit\n", output);
	}
}
