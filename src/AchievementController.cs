/*
 * Keeps one scene-wide record of achievement progress and unlocked badges, stored in PlayerPrefs
 * as JSON. Awake builds the fixed achievement table, and Start either loads saved progress or
 * resets everything if spp reports that its keys were edited, then seeds the badge list. Gameplay
 * code reports progress through the static methods, which reach the live component through
 * instance. Crossing a threshold queues a popup, which Update hands one at a time to
 * achievementUnlockedDisplay, and unlocks the linked badge. Progress is written back on focus
 * change, pause and quit, but only when something changed since the last save.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class AchievementController : MonoBehaviour
{
	/// <summary>
	/// Set in Awake. Every static method dereferences it, so none of them may run before this
	/// component's Awake.
	/// </summary>
	public static AchievementController instance;

	/// <summary>
	/// Built in Awake over the game-state, achievements and badges keys. Each PlayerPrefs write to
	/// those keys in this class is followed by spp.Save().
	/// </summary>
	public SafePlayerPrefs spp;

	/// <summary>
	/// Only values that BuildAchievements adds may be passed to the static lookups. They index the
	/// dictionary directly, and an unknown key throws KeyNotFoundException.
	/// </summary>
	public enum AchievementEnum
	{
		COMPLETE_EASY,
		COMPLETE_MEDIUM,
		COMPLETE_HARD,
		PAR_EASY,
		PAR_MEDIUM,
		PAR_HARD,
		TOP10_EASY,
		TOP10_MEDIUM,
		TOP10_HARD,
		LEADER_EASY,
		LEADER_MEDIUM,
		LEADER_HARD,
		INFINITE_5,
		INFINITE_10,
		INFINITE_50,
		INFINITE_100,
		INFINITE_500,
		INFINITE_1000,
		MULLIGAN_1,
		MULLIGAN_10,
		MULLIGAN_50,
		SHOTS_100,
		SHOTS_1000,
		HOLES_100,
		GAMES_100,
		HOLE_IN_ONE,
		BOGEY,
		PAR,
		BIRDIE,
		EAGLE,
		ALBATROSS,
		CONDOR,
		STROKES_36,
		ALL_COURSES,
		ALL_COURSES_TWO_WEEKS,
		ALL_COURSES_THREE_WEEKS,
		ALL_COURSES_FOUR_WEEKS,
		TUTORIAL_COMPLETE,
		OVERSHOOT,
		FULL_STRENGTH,
		FULL_STRENGTH_HOLE,
		ONE_STRENGTH_HOLE,
		WATER_1,
		WATER_3,
		WATER_10,
		STROKES_HOLE_10,
	}

	/// <summary>
	/// Only progress is restored from saved JSON; every other field comes from BuildAchievements on
	/// each launch. threshold defaults to 1, so one point of progress completes any entry that does
	/// not override it. badge is the badge index unlocked on completion.
	/// </summary>
	[System.Serializable]
	public class Achievement
	{
		public AchievementEnum achievementEnum;
		public int progress = 0;
		public int badge = 0;

		public bool hidden = false;
		public bool showProgress = false;
		public int threshold = 1;
		public string title = string.Empty;
		public string description = string.Empty;

		public bool IsCompleted()
		{
			return progress >= threshold;
		}
	}

	/// <summary>
	/// JsonUtility cannot serialize a top-level list, so the achievements are wrapped in this
	/// object to be written and read as one JSON string.
	/// </summary>
	[System.Serializable]
	public class AchievementsSerializable
	{
		public List<Achievement> achievements = new List<Achievement>();
	}

	public AchievementUnlockedDisplay achievementUnlockedDisplay;

	/// <summary>
	/// Lookup by enum over the same Achievement objects that achievementsSerializable holds.
	/// </summary>
	private Dictionary<AchievementEnum, Achievement> achievements;

	/// <summary>
	/// Starts true, is set by every progress change, and is cleared by a save, so non-forced saves
	/// write only when something changed.
	/// </summary>
	public bool hasUpdates = true;


	public enum AchievementDisplayState
	{
		NONE,
		SHOWING
	}

	/// <summary>
	/// Using new on an enum gives its zero value, NONE.
	/// </summary>
	private AchievementDisplayState achievementDisplayState = new AchievementDisplayState();

	/// <summary>
	/// Holds achievements that crossed their threshold and still await a popup. It is created in
	/// Start, so DisplayAchievementUnlocked must not run before Start.
	/// </summary>
	private Queue<AchievementEnum> unlockedAchievements;

	/// <summary>
	/// Blocks non-forced saves until stored progress has been read or reset. Without it, a
	/// lifecycle save could overwrite saved progress with the zeros from BuildAchievements.
	/// </summary>
	public bool achievementsLoaded = false;

	void Awake()
	{
		instance = this;
		// The table is built in Awake so other components can query it during their Start, but
		// saved progress is applied only in this component's Start.
		spp = new SafePlayerPrefs (new string[]{ PlayerPrefsKeys.GAME_STATE_INFINITE, PlayerPrefsKeys.GAME_STATE, PlayerPrefsKeys.ACHIEVEMENTS_KEY, PlayerPrefsKeys.BADGES_KEY});
		BuildAchievements();
	}

	// Use this for initialization
	void Start ()
	{
		unlockedAchievements = new Queue<AchievementEnum> ();

		// On first launch the built defaults are written, so the key exists and a later load finds
		// valid JSON.
		if (!PlayerPrefs.HasKey (PlayerPrefsKeys.ACHIEVEMENTS_KEY)) {
			SaveAchievements (true);
		}

		// When spp reports tampering, progress is reset to the built defaults, the badge list is
		// deleted (it is recreated empty below) and the saved game is cleared. achievementsLoaded
		// is set directly because there is nothing to load.
		if (spp.HasBeenEdited ()) {
			SaveAchievements (true);
			PlayerPrefs.DeleteKey (PlayerPrefsKeys.BADGES_KEY);
			GameMaster.ClearSavedGame ();
			spp.Save ();
			achievementsLoaded = true;
		} else {
			LoadAchievements ();
		}

		// Seeds an empty badge list so IsBadgeUnlocked and UnlockBadge always have JSON to parse.
		// This must happen before the UnlockBadge(0) call below.
		if (!PlayerPrefs.HasKey (PlayerPrefsKeys.BADGES_KEY)) {
			Badges badges = new Badges ();
			badges.unlockedBadges = new int[0];
			PlayerPrefs.SetString (PlayerPrefsKeys.BADGES_KEY, JsonUtility.ToJson (badges));
			spp.Save ();
		}

		// Badge 0 is unlocked on every launch because GetBadge falls back to it. The duplicate
		// check in UnlockBadge makes repeat calls do nothing.
		UnlockBadge (0);
	}

	// Update is called once per frame
	void Update ()
	{
		// Only one popup runs at a time. The next queued achievement starts only after the display
		// clears showing, so three unlocks in one frame play back to back, about four seconds
		// each.
		if (achievementDisplayState == AchievementDisplayState.NONE && unlockedAchievements.Count > 0) {
			achievementUnlockedDisplay.Show(achievements[unlockedAchievements.Dequeue ()]);
			achievementDisplayState = AchievementDisplayState.SHOWING;
			SoundController.PlaySound (SoundController.Sound.ACHIEVEMENT);
		}
		if (achievementDisplayState == AchievementDisplayState.SHOWING && !achievementUnlockedDisplay.showing) {
			achievementDisplayState = AchievementDisplayState.NONE;
		}
	}

	/// <summary>
	/// True while any popup is still queued or on screen.
	/// </summary>
	public static bool AchievementsQueued ()
	{
		return instance.unlockedAchievements.Count > 0 || (instance.achievementDisplayState != AchievementDisplayState.NONE);
	}

	/// <summary>
	/// Returns a new list, but the Achievement objects in it are shared, so changes made to them
	/// reach the controller.
	/// </summary>
	public static List<Achievement> GetAchievements()
	{
		return instance.achievements.Values.ToList ();
	}

	public static int GetProgress (AchievementEnum achievement)
	{
		return instance.achievements [achievement].progress;
	}

	/// <summary>
	/// Adds progress only once the tutorial is completed and only while the achievement is below
	/// its threshold, so a completed achievement never triggers again. Example: SHOTS_100 at 99
	/// given 5 reaches 104 and crosses 100, which queues the popup, rebuilds the home list and
	/// unlocks badge 23. Later calls are ignored, and the change stays in memory until the next
	/// save.
	/// </summary>
	public static void ProgressAchievement (AchievementEnum achievement, int progress)
	{
		if (TutorialController.IsTutorialCompleted () && instance.achievements[achievement].progress < instance.achievements[achievement].threshold) {
			instance.achievements[achievement].progress += progress;
			instance.hasUpdates = true;

			if (instance.achievements[achievement].progress >= instance.achievements[achievement].threshold) {
				DisplayAchievementUnlocked(achievement);
				HomeController.RebuildAchievements();

				UnlockBadge(instance.achievements[achievement].badge);
			}
		}
	}

	/// <summary>
	/// Uses the same test as Achievement.IsCompleted.
	/// </summary>
	public static bool AchievementUnlocked (AchievementEnum achievement)
	{
		return instance.achievements[achievement].progress >= instance.achievements[achievement].threshold;
	}

	public static void DisplayAchievementUnlocked (AchievementEnum achievement)
	{
		instance.unlockedAchievements.Enqueue (achievement);
	}





	//Call this only from the badge selector!
	public static int[] GetUnlockedBadges ()
	{
		Badges badges = JsonUtility.FromJson<Badges> (PlayerPrefs.GetString (PlayerPrefsKeys.BADGES_KEY));
		return badges.unlockedBadges;
	}

	/// <summary>
	/// Reads and parses the badge JSON on every call, then scans it linearly. It relies on Start
	/// having created the key.
	/// </summary>
	public static bool IsBadgeUnlocked (int badgeIndex)
	{
		Badges badges = JsonUtility.FromJson<Badges> (PlayerPrefs.GetString (PlayerPrefsKeys.BADGES_KEY));

		for (int i = 0; i < badges.unlockedBadges.Length; i++) {
			if (badges.unlockedBadges [i] == badgeIndex) {
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Returns early for an index that is already unlocked, so the list never holds duplicates.
	/// Otherwise it appends the index, writes the JSON back and saves through spp. The badge
	/// selector is rebuilt only when the current scene is HOME.
	/// </summary>
	public static void UnlockBadge (int badgeIndex)
	{
		if (IsBadgeUnlocked (badgeIndex)) {
			return;
		}

		Badges badges = JsonUtility.FromJson<Badges> (PlayerPrefs.GetString (PlayerPrefsKeys.BADGES_KEY));

		List<int> unlocked = new List<int> (badges.unlockedBadges);
		unlocked.Add(badgeIndex);
		badges.unlockedBadges = unlocked.ToArray();

		PlayerPrefs.SetString (PlayerPrefsKeys.BADGES_KEY, JsonUtility.ToJson (badges));
		instance.spp.Save ();

		if (GameMaster.GetScene () == GameMaster.Scene.HOME) {
			BadgeSelectorController.RebuildBadges ();
		}
	}

	/// <summary>
	/// Ignores indices that are not in the unlocked list, so this method only ever stores an
	/// unlocked badge.
	/// </summary>
	public static void SetBadge (int badgeIndex)
	{
		if (IsBadgeUnlocked (badgeIndex)) {
			PlayerPrefs.SetInt (PlayerPrefsKeys.SELECTED_BADGE_KEY, badgeIndex);
			instance.spp.Save ();
		}
	}

	//Gets your current badge. BE SURE to check IsBadgeUnlocked off of the result!
	public static int GetBadge ()
	{
		if (!PlayerPrefs.HasKey (PlayerPrefsKeys.SELECTED_BADGE_KEY)) {
			SetBadge (0);
		}

		int badgeIndex = PlayerPrefs.GetInt (PlayerPrefsKeys.SELECTED_BADGE_KEY);

		//if there was a cheat there, return the 0th default.
		if (IsBadgeUnlocked (badgeIndex)) {
			return badgeIndex;
		} else {
			SetBadge (0);
			return 0;
		}
	}



	/// <summary>
	/// Non-forced, so it writes only after progress is loaded and while hasUpdates is set.
	/// </summary>
	public static void SaveAchievementsExternal()
	{
		instance.SaveAchievements (false);
	}

	/// <summary>
	/// force skips both the hasUpdates and the achievementsLoaded checks; Start uses it to create
	/// or reset the saved JSON. The whole list is serialized, titles included, although loading
	/// reads back only progress.
	/// </summary>
	protected void SaveAchievements (bool force)
	{
		if (force || (hasUpdates && achievementsLoaded)) {
			foreach (Achievement a in achievementsSerializable.achievements) {
				a.progress = achievements [a.achievementEnum].progress;
			}
			string json = JsonUtility.ToJson (achievementsSerializable);
			PlayerPrefs.SetString (PlayerPrefsKeys.ACHIEVEMENTS_KEY, json);
			spp.Save ();
			hasUpdates = false;
		}
	}

	/// <summary>
	/// Copies only progress. Saved entries whose enum has no dictionary entry are dropped, and
	/// entries absent from the save keep progress 0.
	/// </summary>
	protected void LoadAchievements ()
	{
		string json = PlayerPrefs.GetString (PlayerPrefsKeys.ACHIEVEMENTS_KEY);
		AchievementsSerializable container = (AchievementsSerializable)JsonUtility.FromJson (json, typeof(AchievementsSerializable));

		foreach (Achievement a in container.achievements) {
			if (achievements.ContainsKey(a.achievementEnum)) {
				achievements [a.achievementEnum].progress = a.progress;
			}
		}

		achievementsLoaded = true;
	}

	/// <summary>
	/// The field initializer runs when the component is created, before Awake, so BuildAchievements
	/// can append to this list.
	/// </summary>
	protected AchievementsSerializable achievementsSerializable = new AchievementsSerializable();

	/// <summary>
	/// Dictionary.Add throws on a duplicate key, so each enum value may appear only once here. The
	/// badge index links each entry to a sprite through BadgeDictionary. hidden entries read "???"
	/// in the list until completed, and showProgress entries show a count.
	/// </summary>
	protected void BuildAchievements ()
	{
		achievements = new Dictionary<AchievementEnum, Achievement> ();

		Achievement a;

		a = new Achievement();
		a.achievementEnum = AchievementEnum.TUTORIAL_COMPLETE;
		a.badge = 42;
		a.title = "Get Good";
		a.description = "You finished the tutorial!";
		achievements.Add (AchievementEnum.TUTORIAL_COMPLETE, a);

		a = new Achievement();
		a.achievementEnum = AchievementEnum.SHOTS_100;
		a.badge = 23;
		a.threshold = 100;
		a.title = "Oww my Fingies";
		a.description = "Hit 100 shots";
		a.showProgress = true;
		achievements.Add (AchievementEnum.SHOTS_100, a);

		a = new Achievement();
		a.achievementEnum = AchievementEnum.SHOTS_1000;
		a.badge = 20;
		a.threshold = 1000;
		a.title = "Professional Chiropractor";
		a.description = "Hit 1000 shots";
		a.showProgress = true;
		achievements.Add (AchievementEnum.SHOTS_1000, a);

		a = new Achievement();
		a.achievementEnum = AchievementEnum.HOLES_100;
		a.badge = 25;
		a.threshold = 100;
		a.title = "Holey Moly";
		a.description = "Play 100 holes";
		a.showProgress = true;
		achievements.Add (AchievementEnum.HOLES_100, a);

		a = new Achievement();
		a.achievementEnum = AchievementEnum.GAMES_100;
		a.badge = 43;
		a.threshold = 100;
		a.title = "Course Regular";
		a.description = "Play 100 rounds";
		a.showProgress = true;
		achievements.Add (AchievementEnum.GAMES_100, a);

		a = new Achievement();
		a.achievementEnum = AchievementEnum.HOLE_IN_ONE;
		a.badge = 41;
		a.title = "Hole in One";
		a.description = "Shoot a Hole in One";
		achievements.Add (AchievementEnum.HOLE_IN_ONE, a);

		a = new Achievement();
		a.achievementEnum = AchievementEnum.BOGEY;
		a.badge = 29;
		a.title = "Bogey!";
		a.description = "Shoot 1 over par on any hole";
		achievements.Add (AchievementEnum.BOGEY, a);

		a = new Achievement();
		a.achievementEnum = AchievementEnum.PAR;
		a.badge = 30;
		a.title = "Par!";
		a.description = "Shoot par on any hole";
		achievements.Add (AchievementEnum.PAR, a);

		a = new Achievement();
		a.achievementEnum = AchievementEnum.BIRDIE;
		a.badge = 31;
		a.title = "Birdie!";
		a.description = "Shoot 1 under par on any hole";
		achievements.Add (AchievementEnum.BIRDIE, a);

		a = new Achievement();
		a.achievementEnum = AchievementEnum.EAGLE;
		a.badge = 32;
		a.title = "Eagle!";
		a.description = "Shoot 2 under par on any hole";
		achievements.Add (AchievementEnum.EAGLE, a);

		a = new Achievement();
		a.achievementEnum = AchievementEnum.ALBATROSS;
		a.badge = 33;
		a.title = "Albatross!";
		a.description = "Shoot 3 under par on any hole";
		achievements.Add (AchievementEnum.ALBATROSS, a);

		a = new Achievement();
		a.achievementEnum = AchievementEnum.CONDOR;
		a.badge = 34;
		a.title = "Condor!";
		a.description = "Shoot 4 under par on any hole";
		achievements.Add (AchievementEnum.CONDOR, a);

		a = new Achievement();
		a.achievementEnum = AchievementEnum.ALL_COURSES;
		a.badge = 35;
		a.title = "Round the World";
		a.description = "Complete all three courses for a week";
		achievements.Add (AchievementEnum.ALL_COURSES, a);

		a = new Achievement();
		a.achievementEnum = AchievementEnum.ALL_COURSES_TWO_WEEKS;
		a.badge = 36;
		a.title = "World Traveler";
		a.description = "Complete all courses 2 weeks in a row";
		achievements.Add (AchievementEnum.ALL_COURSES_TWO_WEEKS, a);

		a = new Achievement();
		a.achievementEnum = AchievementEnum.ALL_COURSES_THREE_WEEKS;
		a.badge = 37;
		a.title = "Frequent Flyer";
		a.description = "Complete all courses 3 weeks in a row";
		achievements.Add (AchievementEnum.ALL_COURSES_THREE_WEEKS, a);

		a = new Achievement();
		a.achievementEnum = AchievementEnum.ALL_COURSES_FOUR_WEEKS;
		a.badge = 38;
		a.title = "Elite Status";
		a.description = "Complete all courses 4 weeks in a row";
		achievements.Add (AchievementEnum.ALL_COURSES_FOUR_WEEKS, a);

		a = new Achievement();
		a.achievementEnum = AchievementEnum.FULL_STRENGTH;
		a.badge = 16;
		a.title = "Give it a Whack!";
		a.description = "Hit a shot with a strength of 100";
		a.hidden = true;
		achievements.Add (AchievementEnum.FULL_STRENGTH, a);

		a = new Achievement();
		a.achievementEnum = AchievementEnum.OVERSHOOT;
		a.badge = 17;
		a.title = "Too Much Mustard!";
		a.description = "Overshoot a hole";
		a.hidden = true;
		achievements.Add (AchievementEnum.OVERSHOOT, a);

		a = new Achievement();
		a.achievementEnum = AchievementEnum.FULL_STRENGTH_HOLE;
		a.badge = 19;
		a.title = "The Right Amount of Mustard";
		a.description = "Sink a hole with a full-strength shot";
		a.hidden = true;
		achievements.Add (AchievementEnum.FULL_STRENGTH_HOLE, a);

		a = new Achievement();
		a.achievementEnum = AchievementEnum.ONE_STRENGTH_HOLE;
		a.badge = 39;
		a.title = "Just Tap It In";
		a.description = "Sink a hole with a minimum-strength shot";
		a.hidden = true;
		achievements.Add (AchievementEnum.ONE_STRENGTH_HOLE, a);

		a = new Achievement();
		a.achievementEnum = AchievementEnum.WATER_1;
		a.badge = 21;
		a.title = "Plop Plop, Fizz Fizz";
		a.description = "Hit a shot off the course";
		a.hidden = true;
		achievements.Add (AchievementEnum.WATER_1, a);

		a = new Achievement();
		a.achievementEnum = AchievementEnum.WATER_3;
		a.badge = 18;
		a.title = "The Water\'s Fine!";
		a.description = "Hit 3 shots off the course on a single hole";
		a.hidden = true;
		achievements.Add (AchievementEnum.WATER_3, a);

		a = new Achievement();
		a.achievementEnum = AchievementEnum.WATER_10;
		a.badge = 26;
		a.title = "Diver\'s License";
		a.description = "Hit 10 shots off the course on a single hole. You can go back to the game now.";
		a.hidden = true;
		achievements.Add (AchievementEnum.WATER_10, a);

		a = new Achievement();
		a.achievementEnum = AchievementEnum.STROKES_HOLE_10;
		a.badge = 28;
		a.title = "Doing Your Best";
		a.description = "Hit more than 10 strokes on a single hole";
		a.hidden = true;
		achievements.Add (AchievementEnum.STROKES_HOLE_10, a);

		a = new Achievement();
		a.achievementEnum = AchievementEnum.COMPLETE_EASY;
		a.badge = 44;
		a.title = "Course Complete! (Easy)";
		a.description = "Complete an easy course";
		achievements.Add (AchievementEnum.COMPLETE_EASY, a);

		a = new Achievement();
		a.achievementEnum = AchievementEnum.COMPLETE_MEDIUM;
		a.badge = 45;
		a.title = "Course Complete! (Medium)";
		a.description = "Complete a medium course";
		achievements.Add (AchievementEnum.COMPLETE_MEDIUM, a);

		a = new Achievement();
		a.achievementEnum = AchievementEnum.COMPLETE_HARD;
		a.badge = 46;
		a.title = "Course Complete! (Hard)";
		a.description = "Complete a hard course";
		achievements.Add (AchievementEnum.COMPLETE_HARD, a);

		a = new Achievement();
		a.achievementEnum = AchievementEnum.PAR_EASY;
		a.badge = 7;
		a.title = "Course Par (Easy)";
		a.description = "Shoot par on an easy course";
		achievements.Add (AchievementEnum.PAR_EASY, a);

		a = new Achievement();
		a.achievementEnum = AchievementEnum.PAR_MEDIUM;
		a.badge = 8;
		a.title = "Course Par (Medium)";
		a.description = "Shoot par on a medium course";
		achievements.Add (AchievementEnum.PAR_MEDIUM, a);

		a = new Achievement();
		a.achievementEnum = AchievementEnum.PAR_HARD;
		a.badge = 9;
		a.title = "Course Par (Hard)";
		a.description = "Shoot par on a hard course";
		achievements.Add (AchievementEnum.PAR_HARD, a);

		a = new Achievement();
		a.achievementEnum = AchievementEnum.TOP10_EASY;
		a.badge = 4;
		a.title = "Top 10 (Easy)";
		a.description = "End the week while placed top 10";
		achievements.Add (AchievementEnum.TOP10_EASY, a);

		a = new Achievement();
		a.achievementEnum = AchievementEnum.TOP10_MEDIUM;
		a.badge = 5;
		a.title = "Top 10 (Medium)";
		a.description = "End the week while placed top 10";
		achievements.Add (AchievementEnum.TOP10_MEDIUM, a);

		a = new Achievement();
		a.achievementEnum = AchievementEnum.TOP10_HARD;
		a.badge = 6;
		a.title = "Top 10 (Hard)";
		a.description = "End the week while placed top 10";
		achievements.Add (AchievementEnum.TOP10_HARD, a);

		a = new Achievement();
		a.achievementEnum = AchievementEnum.LEADER_EASY;
		a.badge = 1;
		a.title = "Leader (Easy)";
		a.description = "End the week as course leader";
		achievements.Add (AchievementEnum.LEADER_EASY, a);

		a = new Achievement();
		a.achievementEnum = AchievementEnum.LEADER_MEDIUM;
		a.badge = 2;
		a.title = "Leader (Medium)";
		a.description = "End the week as course leader";
		achievements.Add (AchievementEnum.LEADER_MEDIUM, a);

		a = new Achievement();
		a.achievementEnum = AchievementEnum.LEADER_HARD;
		a.badge = 3;
		a.title = "Leader (Hard)";
		a.description = "End the week as course leader";
		achievements.Add (AchievementEnum.LEADER_HARD, a);

		a = new Achievement();
		a.achievementEnum = AchievementEnum.INFINITE_5;
		a.badge = 10;
		a.title = "Infinite 5";
		a.description = "Beat level 5 of Infinite Mode";
		achievements.Add (AchievementEnum.INFINITE_5, a);

		a = new Achievement();
		a.achievementEnum = AchievementEnum.INFINITE_10;
		a.badge = 11;
		a.title = "Infinite 10";
		a.description = "Beat level 10 of Infinite Mode";
		achievements.Add (AchievementEnum.INFINITE_10, a);

		a = new Achievement();
		a.achievementEnum = AchievementEnum.INFINITE_50;
		a.badge = 12;
		a.title = "Infinite 50";
		a.description = "Beat level 50 of Infinite Mode";
		achievements.Add (AchievementEnum.INFINITE_50, a);


		a = new Achievement();
		a.achievementEnum = AchievementEnum.INFINITE_100;
		a.badge = 13;
		a.title = "Infinite 100";
		a.description = "Beat level 100 of Infinite Mode";
		achievements.Add (AchievementEnum.INFINITE_100, a);

		a = new Achievement();
		a.achievementEnum = AchievementEnum.INFINITE_500;
		a.badge = 14;
		a.title = "Infinite 500";
		a.description = "Beat level 500 of Infinite Mode";
		achievements.Add (AchievementEnum.INFINITE_500, a);

		a = new Achievement();
		a.achievementEnum = AchievementEnum.INFINITE_1000;
		a.badge = 15;
		a.title = "Infinite 1000";
		a.description = "Beat level 1000 of Infinite Mode. Are these holes regulation size?";
		achievements.Add (AchievementEnum.INFINITE_1000, a);

		a = new Achievement();
		a.achievementEnum = AchievementEnum.MULLIGAN_1;
		a.badge = 47;
		a.title = "Mulligan";
		a.description = "Take a mulligan. We all need one sometimes.";
		achievements.Add (AchievementEnum.MULLIGAN_1, a);

		// With threshold 10 and showProgress set, the list row reads, for example, "(3/10)" after
		// three mulligans.
		a = new Achievement();
		a.achievementEnum = AchievementEnum.MULLIGAN_10;
		a.badge = 48;
		a.threshold = 10;
		a.showProgress = true;
		a.title = "Mulligan 10";
		a.description = "Take 10 mulligans. The commercials are my favorite part!";
		achievements.Add (AchievementEnum.MULLIGAN_10, a);

		a = new Achievement();
		a.achievementEnum = AchievementEnum.MULLIGAN_50;
		a.badge = 49;
		a.threshold = 50;
		a.showProgress = true;
		a.title = "Mulligan 50";
		a.description = "Take 50 mulligans. Can you unstrap me from this chair now?";
		achievements.Add (AchievementEnum.MULLIGAN_50, a);

		// The list shares these objects with the dictionary, so saved JSON reflects current
		// progress without any copying.
		foreach (Achievement achvmnt in achievements.Values) {
			achievementsSerializable.achievements.Add (achvmnt);
		}

	}

	/// <summary>
	/// Saves on every focus change, pause or quit. These saves are non-forced, so nothing is
	/// written unless hasUpdates is set and progress is loaded.
	/// </summary>
	void OnApplicationFocus(bool hasFocus)
	{
		SaveAchievements (false);
	}

	void OnApplicationPause(bool pauseStatus)
	{
		SaveAchievements (false);
	}

	void OnApplicationQuit()
	{
		SaveAchievements (false);
	}
}
