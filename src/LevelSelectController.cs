/*
 * Drives the course select screen: three course displays sit around the camera, and turning the
 * camera 120 degrees at a time steps through them while the matching text fades in, the matching
 * island bobs, and the music, colours and title change. levelIndex (0 to 2) is the state every
 * action reads, and other controllers receive it as a 1-based course number. Start fills in names
 * and best scores for the current interval and then raises the islands. Every exit hides the text,
 * sinks the islands and fades to black, and only the sink tween's completion callback changes
 * scene.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine.Advertisements;

/// <summary>
/// Needs the eighteen course elements, the three displays, the islands, the camera and at least
/// three levelSelectBobs entries set in the inspector, because Start indexes bobs 0 to 2 directly.
/// </summary>
public class LevelSelectController : MonoBehaviour {
	// Instance
	public static LevelSelectController instance;

	// Rotation globals
	public static float rotateTime = 1f;
	
	// Islands
	public GameObject islands;

	// Badge indicators
	public TextMesh course1_name;
	public TextMesh course2_name;
	public TextMesh course3_name;
	public TextMesh course1_difficulty;
	public TextMesh course2_difficulty;
	public TextMesh course3_difficulty;
	public TextMesh course1_best;
	public TextMesh course2_best;
	public TextMesh course3_best;

	public TextMesh course1_leaderTitle;
	public TextMesh course2_leaderTitle;
	public TextMesh course3_leaderTitle;
	public SpriteRenderer course1_leaderBadge;
	public SpriteRenderer course2_leaderBadge;
	public SpriteRenderer course3_leaderBadge;
	public TextMesh course1_leaderName;
	public TextMesh course2_leaderName;
	public TextMesh course3_leaderName;
	
	// Displays
	public GameObject easyDisplay;
	public GameObject mediumDisplay;
	public GameObject hardDisplay;
	
	// Main Camera
	public Transform camera;

	// Whether or not the text is shown in the level select screen
	private bool displayText = true;
	
	// Marker for the current level
	private int levelIndex;
	
	// Rotation debounce
	private bool rotating;
	
	// Bob animation controller
	public List<LevelSelectBob> levelSelectBobs;

	/////////////////////////////////////////////////////
	// Awake
	/////////////////////////////////////////////////////
	void Awake () {
		// Instance
		instance = this;
	}

	/////////////////////////////////////////////////////
	// Start
	/////////////////////////////////////////////////////
	void Start() {
		// Hide the text initially
		HideTextAll();
		
		// Combine the meshes of each island
		levelSelectBobs[0].GetComponent<SimpleMeshCombine>().CombineMeshes(true);
		// Each island's SimpleMeshCombine is called first with true and then with false; a missing
		// component on any island throws here and stops the rest of Start.
		levelSelectBobs[0].GetComponent<SimpleMeshCombine>().CombineMeshes(false);
		levelSelectBobs[1].GetComponent<SimpleMeshCombine>().CombineMeshes(true);
		levelSelectBobs[1].GetComponent<SimpleMeshCombine>().CombineMeshes(false);
		levelSelectBobs[2].GetComponent<SimpleMeshCombine>().CombineMeshes(true);
		levelSelectBobs[2].GetComponent<SimpleMeshCombine>().CombineMeshes(false);
		
		// Replace the colors in the water indicators with our water colors
		ColorController.ReplaceColors(easyDisplay, 1);
		// Displays are numbered 1 to 3 here, the same 1-based course numbers that levelIndex + 1
		// produces everywhere else.
		ColorController.ReplaceColors(mediumDisplay, 2);
		ColorController.ReplaceColors(hardDisplay, 3);

		// Set the color for the level
		ColorController.SetColor(levelIndex + 1);

		// Set the water to be still
		ColorController.StillWater();
		
		// Update the text
		course1_name.text = CourseNameGenerator.GetCourseName(TimeController.GetCurrentInterval(), 1);
		// Names, scores and the title are all looked up by the current interval plus a course
		// number, so each interval has its own three courses and best scores.
		course2_name.text = CourseNameGenerator.GetCourseName(TimeController.GetCurrentInterval(), 2);
		course3_name.text = CourseNameGenerator.GetCourseName(TimeController.GetCurrentInterval(), 3);
		
		int course1Score = LocalScoresController.GetScore(TimeController.GetCurrentInterval(), 1);
		int course2Score = LocalScoresController.GetScore(TimeController.GetCurrentInterval(), 2);
		int course3Score = LocalScoresController.GetScore(TimeController.GetCurrentInterval(), 3);

		// A score below 0 shows as "--" and 0 or above shows as the number, so -1 becomes "My
		// Best: --" and 250 becomes "My Best: 250".
		string course1Text = "--";
		string course2Text = "--";
		string course3Text = "--";
		
		if (course1Score > -1) {
			course1Text = course1Score.ToString();
		}
		if (course2Score > -1) {
			course2Text = course2Score.ToString();
		}
		if (course3Score > -1) {
			course3Text = course3Score.ToString();
		}
		
		course1_best.text = "My Best: " + course1Text;
		course2_best.text = "My Best: " + course2Text;
		course3_best.text = "My Best: " + course3Text;

		// Get Leaders
		UIController.RequestLeaders();
		
		// Set the title
		UIController.SetCourseName(CourseNameGenerator.GetCourseName(TimeController.GetCurrentInterval(), levelIndex + 1));


		// Update the text
		UpdateText();
		
		// Fade in from black
		GameMaster.FadeTransitionOverlayOut(1f);
		
		// Raise the islands
		islands.transform.DOMove(Vector3.zero, 2f).SetEase(Ease.OutElastic, 0.05f, 3f).OnComplete(FinishRaise);

		// The rating prompt opens on entry only when the player has not rated yet and GAMES_100
		// progress has reached 1 or more.
		if (!UIController.IsRated() && AchievementController.GetProgress(AchievementController.AchievementEnum.GAMES_100) >= 1) {
			UIController.OpenRate();
		}
	}

	/////////////////////////////////////////////////////
	// FinishRaise
	/////////////////////////////////////////////////////
	private void FinishRaise() {
		// Update the bobs
		UpdateBobs();
	}

	/////////////////////////////////////////////////////
	// IntervalRollover
	/////////////////////////////////////////////////////
	public static void IntervalRollover() {
		// This static entry point reaches the live screen through instance, which Awake sets, so
		// it throws if no controller has woken.
		instance.Reload();
	}
	
	/////////////////////////////////////////////////////
	// Reload
	/////////////////////////////////////////////////////
	public void Reload() {
		// Hide the text
		displayText = false;
		// With displayText false, UpdateText fades out all eighteen elements whatever levelIndex
		// is; nothing in this class sets it back to true.
		UpdateText();
		
		// Sink the islands
		islands.transform.DOMove(new Vector3(0, -10, 0), 1f).SetEase(Ease.InSine).OnComplete(FinalizeReload);
		
		// Fade out to black
		GameMaster.FadeTransitionOverlayIn(0, 1f);
	}
	
	/// <summary>
	/// Runs only when the one-second sink to y -10 completes, so the scene change waits for the
	/// islands to go down.
	/// </summary>
	public void FinalizeReload() {
		GameMaster.LevelSelect();
	}
	
	/////////////////////////////////////////////////////
	// Start Game
	/////////////////////////////////////////////////////
	public void StartGame() {
		if (!displayText) return;
		// Hide the text
		displayText = false;
		// This is the same exit as Reload, except that the overlay fade receives levelIndex
		// instead of 0, matching the transition colour set in Rotate.
		UpdateText();
		
		// Sink the islands
		islands.transform.DOMove(new Vector3(0, -10, 0), 1f).SetEase(Ease.InSine).OnComplete(FinalizeStartGame);

		// Fade out to black
		GameMaster.FadeTransitionOverlayIn(levelIndex, 1f);
	}

	/////////////////////////////////////////////////////
	// FinalizeStartGame
	/////////////////////////////////////////////////////
	public void FinalizeStartGame() {
		// Converts the 0-based index to a course number, so index 1 starts course 2.
		GameMaster.NewGame(levelIndex + 1);
	}

	/////////////////////////////////////////////////////
	// Home
	/////////////////////////////////////////////////////
	public void Home() {
		if (!displayText) return;
		// Hide the text
		displayText = false;
		UpdateText();
		
		// Sink the islands
		islands.transform.DOMove(new Vector3(0, -10, 0), 1f).SetEase(Ease.InSine).OnComplete(FinalizeHome);
		
		// Fade out to black
		GameMaster.FadeTransitionOverlayIn(0, 1f);
	}
	
	private void FinalizeHome() {
		GameMaster.Home();
	}
	
	/////////////////////////////////////////////////////
	// Rotate
	/////////////////////////////////////////////////////
	public void Rotate(bool cw) {
		// A turn starts only when none is in progress, the screen is not being left and no
		// leaderboard is open; input that arrives during a turn with the leaderboard closed is
		// dropped.
		if (!rotating && displayText && !UIController.IsLeaderboardOpen()) {
			rotating = true;
			if (cw) {
				// levelIndex wraps within 0 to 2: clockwise from 2 gives 0, and counter-clockwise
				// from 0 gives 2.
				levelIndex++;
				if (levelIndex > 2) {
					levelIndex = 0;
				}
			} else {
				levelIndex--;
				if (levelIndex < 0) {
					levelIndex = 2;
				}
			}
			
			// The target yaw is 0, 120 or 240 degrees. RotateMode.Fast takes the shortest path, so
			// a clockwise turn from index 2 to 0 goes from 240 to 360 instead of spinning back 240
			// degrees.
			camera.transform.DORotate(new Vector3(0, 120 * levelIndex, 0), rotateTime, RotateMode.Fast).SetEase(Ease.InOutSine);
			
			// Update the text
			UpdateText();
			
			// Update the bobs
			UpdateBobs();
			
			// Update the music
			UpdateMusic();

			// Update the colors and title
			ColorController.SetColorFade(levelIndex + 1);
			// The text, bobs, music, colour, title and overlay colour all read the new levelIndex,
			// so they must run after the wrap above.
			UIController.SetCourseName(CourseNameGenerator.GetCourseName(TimeController.GetCurrentInterval(), levelIndex + 1));
			
			// Update the transition overlay color
			GameMaster.SetTransitionColor(levelIndex);
			
			// Start finish rotation
			StartCoroutine(FinishRotation());
		} else if (UIController.IsLeaderboardOpen()) {
			// Rotate the leaderboard
			if (cw) {
				// With the leaderboard open, the same swipe pages the leaderboard for the current
				// course, and levelIndex stays unchanged.
				UIController.SwipeRight(levelIndex + 1);
			} else {
				UIController.SwipeLeft(levelIndex + 1);
			}
		}
	}

	/////////////////////////////////////////////////////
	// Open Leaderboard
	/////////////////////////////////////////////////////
	public void OpenLeaderboard() {
		UIController.OpenLeaderboardForDifficulty(levelIndex + 1);
		// HideTextAll switches every course element off at once instead of fading it.
		HideTextAll();
	}

	/////////////////////////////////////////////////////
	// Close Leaderboard
	/////////////////////////////////////////////////////
	public void CloseLeaderboard() {
		UIController.SetPanel(UIController.Panel.LEVEL_SELECT);
		// FadeIn reactivates the objects that HideTextAll switched off and tweens their alpha back
		// to 1.
		UpdateText();
	}
	
	/////////////////////////////////////////////////////
	// Decrement Leaderboard Page
	/////////////////////////////////////////////////////
	public void DecrementLeaderboardPage() {
		// The paging calls forward the current course number, so they act on the leaderboard of
		// the course facing the camera.
		UIController.DecrementLeadboardPageForDifficulty(levelIndex + 1);
	}
	
	/////////////////////////////////////////////////////
	// Increment Leaderboard Page
	/////////////////////////////////////////////////////
	public void IncrementLeaderboardPage() {
		UIController.IncrementLeadboardPageForDifficulty(levelIndex + 1);
	}

	/////////////////////////////////////////////////////
	// My Leaderboard Rank Page
	/////////////////////////////////////////////////////
	public void MyLeadboardRankPage() {
		UIController.MyLeadboardRankPageForDifficulty(levelIndex + 1);
	}

	/////////////////////////////////////////////////////
	// FinishRotation
	/////////////////////////////////////////////////////
	private IEnumerator FinishRotation() {
		// Input unlocks halfway through the turn, after 0.5 seconds with the default rotateTime of
		// 1, so the next turn can begin while the camera is still moving.
		yield return new WaitForSeconds(rotateTime/2);
		rotating = false;
	}
	
	/////////////////////////////////////////////////////
	// UpdateMusic
	/////////////////////////////////////////////////////
	private void UpdateMusic() {
		// Each course index has its own track; an index outside 0 to 2 leaves the music unchanged.
		switch (levelIndex) {
		case 0:
			MusicController.PlayMusic(MusicController.Music.TROPICAL);
			break;
		case 1:
			MusicController.PlayMusic(MusicController.Music.FOREST);
			break;
		case 2:
			MusicController.PlayMusic(MusicController.Music.ICE);
			break;
		}
	}
	
	/////////////////////////////////////////////////////
	// UpdateText
	/////////////////////////////////////////////////////
	private void UpdateText() {
		// The current course's six elements fade in and the other twelve fade out, each over one
		// second.
		if (displayText) {
			switch (levelIndex) {
			case 0:
				FadeIn(course1_name);
				FadeIn(course1_difficulty);
				FadeIn(course1_best);
				FadeIn(course1_leaderTitle);
				FadeIn(course1_leaderBadge);
				FadeIn(course1_leaderName);
				
				
				FadeOut(course2_name);
				FadeOut(course2_difficulty);
				FadeOut(course2_best);
				FadeOut(course2_leaderTitle);
				FadeOut(course2_leaderBadge);
				FadeOut(course2_leaderName);
				
				FadeOut(course3_name);
				FadeOut(course3_difficulty);
				FadeOut(course3_best);
				FadeOut(course3_leaderTitle);
				FadeOut(course3_leaderBadge);
				FadeOut(course3_leaderName);
				break;
			case 1:
				FadeIn(course2_name);
				FadeIn(course2_difficulty);
				FadeIn(course2_best);
				FadeIn(course2_leaderTitle);
				FadeIn(course2_leaderBadge);
				FadeIn(course2_leaderName);

				FadeOut(course1_name);
				FadeOut(course1_difficulty);
				FadeOut(course1_best);
				FadeOut(course1_leaderTitle);
				FadeOut(course1_leaderBadge);
				FadeOut(course1_leaderName);
				
				FadeOut(course3_name);
				FadeOut(course3_difficulty);
				FadeOut(course3_best);
				FadeOut(course3_leaderTitle);
				FadeOut(course3_leaderBadge);
				FadeOut(course3_leaderName);
				break;
				case 2:
				FadeIn(course3_name);
				FadeIn(course3_difficulty);
				FadeIn(course3_best);
				FadeIn(course3_leaderTitle);
				FadeIn(course3_leaderBadge);
				FadeIn(course3_leaderName);

				FadeOut(course2_name);
				FadeOut(course2_difficulty);
				FadeOut(course2_best);
				FadeOut(course2_leaderTitle);
				FadeOut(course2_leaderBadge);
				FadeOut(course2_leaderName);

				FadeOut(course1_name);
				FadeOut(course1_difficulty);
				FadeOut(course1_best);
				FadeOut(course1_leaderTitle);
				FadeOut(course1_leaderBadge);
				FadeOut(course1_leaderName);
				break;
			}
		} else {
			FadeOut(course1_name);
			FadeOut(course1_difficulty);
			FadeOut(course1_best);
			FadeOut(course1_leaderTitle);
			FadeOut(course1_leaderBadge);
			FadeOut(course1_leaderName);
			
			FadeOut(course2_name);
			FadeOut(course2_difficulty);
			FadeOut(course2_best);
			FadeOut(course2_leaderTitle);
			FadeOut(course2_leaderBadge);
			FadeOut(course2_leaderName);
			
			FadeOut(course3_name);
			FadeOut(course3_difficulty);
			FadeOut(course3_best);
			FadeOut(course3_leaderTitle);
			FadeOut(course3_leaderBadge);
			FadeOut(course3_leaderName);
		}
	}
	
	/////////////////////////////////////////////////////
	// Hide Text
	/////////////////////////////////////////////////////
	private void HideTextAll() {
		// Unlike FadeOut, this switches the objects off instantly and leaves their colour
		// untouched, so a later FadeIn tweens from whatever alpha they last had.
		HideElement(course3_name.gameObject);
		HideElement(course3_difficulty.gameObject);
		HideElement(course3_best.gameObject);
		HideElement(course3_leaderTitle.gameObject);
		HideElement(course3_leaderBadge.gameObject);
		HideElement(course3_leaderName.gameObject);
		
		HideElement(course2_name.gameObject);
		HideElement(course2_difficulty.gameObject);
		HideElement(course2_best.gameObject);
		HideElement(course2_leaderTitle.gameObject);
		HideElement(course2_leaderBadge.gameObject);
		HideElement(course2_leaderName.gameObject);
		
		HideElement(course1_name.gameObject);
		HideElement(course1_difficulty.gameObject);
		HideElement(course1_best.gameObject);
		HideElement(course1_leaderTitle.gameObject);
		HideElement(course1_leaderBadge.gameObject);
		HideElement(course1_leaderName.gameObject);
	}

	/////////////////////////////////////////////////////
	// Show Element
	/////////////////////////////////////////////////////
	private void ShowElement(GameObject element) {
		element.SetActive(true);
	}
	
	/////////////////////////////////////////////////////
	// Hide Element
	/////////////////////////////////////////////////////
	private void HideElement(GameObject element) {
		element.SetActive(false);
	}

	/////////////////////////////////////////////////////
	// Fade In (text)
	/////////////////////////////////////////////////////
	private void FadeIn(TextMesh text) {
		// The object is activated first because HideTextAll may have switched it off, and an
		// inactive object would not be drawn during the fade.
		ShowElement(text.gameObject);
		Color c = text.color;
		c.a = 1;
		// Only alpha changes, because c keeps the RGB the text had when the fade began.
		DOTween.To(()=> text.color, x=> text.color = x, c, 1f);
	}

	/////////////////////////////////////////////////////
	// Fade In (badge)
	/////////////////////////////////////////////////////
	private void FadeIn(SpriteRenderer sr) {
		ShowElement(sr.gameObject);
		Color c = sr.color;
		c.a = 1;
		DOTween.To(()=> sr.color, x=> sr.color = x, c, 1f);
	}

	/////////////////////////////////////////////////////
	// Fade Out (text)
	/////////////////////////////////////////////////////
	private void FadeOut(TextMesh text) {
		// The object stays active at alpha 0; only HideTextAll deactivates elements.
		Color c = text.color;
		c.a = 0;
		DOTween.To(()=> text.color, x=> text.color = x, c, 1f);
	}

	/////////////////////////////////////////////////////
	// Fade Out (badge)
	/////////////////////////////////////////////////////
	private void FadeOut(SpriteRenderer sr) {
		Color c = sr.color;
		c.a = 0;
		DOTween.To(()=> sr.color, x=> sr.color = x, c, 1f);
	}
	
	/////////////////////////////////////////////////////
	// UpdateBobs
	/////////////////////////////////////////////////////
	private void UpdateBobs() {
		// Only the island whose list position equals levelIndex bobs, so the list order must
		// follow the course order; this runs after the raise completes and after every turn.
		for (int i = 0; i < levelSelectBobs.Count; i++) {
			if (i == levelIndex) {
				levelSelectBobs[i].StartBob();
			} else {
				levelSelectBobs[i].EndBob();
			}
		}
	}
}
