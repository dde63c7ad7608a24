/*
 * Drives the game's on-screen interface from one scene object; static methods reach it through
 * instance, which Awake assigns. SetPanel is the single switch that hides every panel and then
 * shows the one or two a Panel value calls for, while Update eases the dimming overlay and loading
 * indicator toward their target colors each frame. The end of a round runs from SetEnd through the
 * name check in SetDisplayName to posting the score, showing the end panel and taking a
 * screenshot. Leaderboard pages alternate between two LeaderboardPanel objects: RequestLeaderboard
 * slides the shown one out and asks HighScoreService for a page, and RequestLeaderboardCallback
 * fills the other, slides it in and flips leaderboardToggle.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using AppAdvisory.SharingSystem;

public class UIController : MonoBehaviour
{
	/// <summary>
	/// Set in Awake and read by every static member, so those members fail with a null reference if
	/// they run before Awake; if several controllers wake, the last one assigned wins.
	/// </summary>
	public static UIController instance;

	public Text strokes;
	public Text totalStrokes;
	public Text par;

	public TextMesh strength;
	public GameObject timerImageOff;

	/// <summary>
	/// Per-hole score card rows indexed from 0 for hole 1; SetScoreCard indexes them by hole number
	/// minus one, so each list needs at least 18 entries for a full course.
	/// </summary>
	public List<Text> scoreCard_par;
	public List<Text> scoreCard_strokes;
	public List<Text> scoreCard_overUnder;
	/// <summary>
	/// One indicator per hole; SetScoreCard turns all of them off and then turns on only the
	/// current hole's.
	/// </summary>
	public List<GameObject> currentHoleIndicators;
	public Text scoreCard_parTotal_front9;
	public Text scoreCard_parTotal_back9;
	public Text scoreCard_parTotal_final;
	public Text scoreCard_strokeTotal_front9;
	public Text scoreCard_strokeTotal_back9;
	public Text scoreCard_strokeTotal_final;
	public Text scoreCard_overUnderTotal_front9;
	public Text scoreCard_overUnderTotal_back9;
	public Text scoreCard_overUnderTotal_final;

    public Color overlayDisabledColor;
    public Color overlayEnabledColor;
    public Image overlay;

	public GameObject scorecard;
	public GameObject gamePanel;
    public GameObject pausePanel;
    public GameObject endPanel;
	public GameObject displayNamePanel;
    public GameObject leaderboardPanel;
	public GameObject levelSelectPanel;
	public GameObject homePanel;
	public GameObject infinitePanel;

	public Button mulliganButton;
	public GameObject mulliganDisabledButton;
	public Text mulligansRemaining;
	public GameObject confirmMulliganPanel;
	public GameObject confirmMulligan;
	public GameObject ratePanel;
	public GameObject rate;

	public LeaderboardPanel leaderboardPanel1;
	public LeaderboardPanel leaderboardPanel2;
    public GameObject leaderboardLoading;
    public GameObject leaderboardError;

	public Text highScore;
	public Text currentScore;
	public Text courseName;

	public GameObject postingScoreProgress;
	public GameObject postingScoreSuccess;
	public GameObject postingScoreFailure;
	public GameObject postingScoreRetry;

	public InputField displayNameInput;

	public Text leaderboardCourseName;
	public Text leaderboardRank;
    public Button leaderboardRankButton;
    /// <summary>
    /// Zero-based page number; each page holds 10 entries, so page 2 covers ranks 21 to 30.
    /// </summary>
    public int currentLeaderboardPage;

	public TextMesh leaders_easy;
	public TextMesh leaders_medium;
	public TextMesh leaders_hard;

	public SpriteRenderer leadersBadge_easy;
	public SpriteRenderer leadersBadge_medium;
	public SpriteRenderer leadersBadge_hard;
	public Sprite leadersBadgePlaceholder;

	public Marquee homeMarquee;

	public Text infinite_hole;
	public Text infinite_par;
	public Text infinite_strokes;
	public Text infinite_overUnder;
	public Text infinite_trackName;

    /// <summary>
    /// Slide direction shared between RequestLeaderboard and its callback so the outgoing and
    /// incoming panels move the same way: true for a forward page, false for a backward one.
    /// </summary>
    public bool leaderboardDirection = true;
    /// <summary>
    /// Chooses which of the two leaderboard panels is shown: when true, panel 2 is on screen and
    /// panel 1 receives the next page; the callback flips it after each successful load.
    /// </summary>
    public bool leaderboardToggle = true;

	/// <summary>
	/// Target state for the overlay fade in Update; SetPanel turns it on for every panel except
	/// GAME, LEVEL_SELECT and NULL.
	/// </summary>
	private bool overlayEnabled = false;

	/// <summary>
	/// Guard for the hole/strokes square swap; it is flipped before the tween starts, so repeated
	/// calls during the 1 second animation do nothing.
	/// </summary>
	public bool showingHole = true;
	public bool showLoadingIndicator = true;

	/// <summary>
	/// Set once by SetEnd; CloseLeaderboard reads it to return to the end panel rather than the
	/// pause panel.
	/// </summary>
	protected bool gameOver = false;

	/// <summary>
	/// Values accepted by SetPanel; NULL has no case there, so it leaves every panel hidden.
	/// </summary>
	public enum Panel
	{
		SCORECARD,
		GAME,
		PAUSE,
		GAME_END,
		DISPLAY_NAME,
		LEADERBOARD,
		LEVEL_SELECT,
		HOME,
		INFINITE,
		NULL

	}

	public RectTransform holeSquare;
	public RectTransform strokesSquare;
	public Text holeSquareText;

    public Image loadingIndicator;
    public Color loadingIndicatorEnabledColor;
    public Color loadingIndicatorDisabledColor;

    public GameObject screenshotShare;

    public Censor censor;

    /// <summary>
    /// hasRank gates the rank button and the jump-to-my-rank page; myRank is only rewritten on a
    /// successful rank reply, so a stale value is ignored while hasRank is false.
    /// </summary>
    private bool hasRank = false;
    private int myRank;

    void Awake ()
	{
		instance = this;
	}

	void Start ()
	{
        // The censor is built here rather than in Awake, so SetDisplayName depends on Start having
        // run.
        BuildCensor();
	}

	void Update ()
	{
		// Scales the per-frame lerp factor to a 60 fps baseline: at 60 fps t is 0.2, at 30 fps it
		// is 0.4; Color.Lerp clamps t to 1, so frames longer than 1/12 s snap straight to the
		// target.
		float dt = Time.deltaTime * 60.0f;
		if(overlayEnabled)
		{
            if(overlay != null)
                overlay.color = Color.Lerp(overlay.color, overlayEnabledColor, 0.2f * dt);
		}
        else
		{
            if(overlay != null)
			    overlay.color = Color.Lerp(overlay.color, overlayDisabledColor, 0.2f * dt);
		}

        // The loading indicator uses half the overlay's rate (0.1 at 60 fps), so it fades in and
        // out more slowly.
        if(showLoadingIndicator)
        {
            if(loadingIndicator != null)
                loadingIndicator.color = Color.Lerp(loadingIndicator.color, loadingIndicatorEnabledColor, 0.1f * dt);
        }
        else
        {
            if(loadingIndicator != null)
                loadingIndicator.color = Color.Lerp(loadingIndicator.color, loadingIndicatorDisabledColor, 0.1f * dt);
        }
	}

	/// <summary>
	/// activeInHierarchy is false when any parent is inactive, so this reports whether the panel is
	/// actually visible, not just its own active flag.
	/// </summary>
	public static bool IsLeaderboardOpen()
	{
		return instance.leaderboardPanel != null && instance.leaderboardPanel.activeInHierarchy;
	}

	public static void SetPanel(Panel panel)
	{
		// The overlay target is set before the panels change, so Update begins fading toward the
		// new color on the next frame.
		instance.overlayEnabled = (panel != Panel.GAME && panel != Panel.LEVEL_SELECT && panel != Panel.NULL);

		// Every panel is hidden first so at most the ones chosen below stay active; each reference
		// is null-checked because a scene may leave some panels unassigned.
		if(instance.scorecard != null) 					instance.scorecard			.SetActive(false);
		if(instance.gamePanel != null) 					instance.gamePanel			.SetActive(false);
        if(instance.pausePanel != null) 				instance.pausePanel			.SetActive(false);
        if(instance.endPanel != null)                   instance.endPanel           .SetActive(false);
		if(instance.displayNamePanel != null) 			instance.displayNamePanel	.SetActive(false);
        if(instance.leaderboardPanel != null) 			instance.leaderboardPanel	.SetActive(false);
		if(instance.levelSelectPanel != null) 			instance.levelSelectPanel	.SetActive(false);
		if(instance.homePanel != null) 					instance.homePanel			.SetActive(false);
		if(instance.infinitePanel != null) 				instance.infinitePanel		.SetActive(false);

        switch(panel)
		{
			case Panel.DISPLAY_NAME:
                if(instance.displayNamePanel != null)
				    instance.displayNamePanel.SetActive(true);
				break;
			case Panel.GAME:
                if(instance.gamePanel != null)
                    instance.gamePanel.SetActive(true);
                break;
			// The end and pause views also show the score card beside their own panel.
			case Panel.GAME_END:
                if(instance.endPanel != null)
                    instance.endPanel.SetActive(true);
                if(instance.scorecard != null)
					instance.scorecard.SetActive(true);
                break;
			case Panel.HOME:
                if(instance.homePanel != null)
				    instance.homePanel.SetActive(true);
				break;
			case Panel.LEADERBOARD:
                if(instance.leaderboardPanel != null)
                   instance.leaderboardPanel.SetActive(true);
                break;
			case Panel.LEVEL_SELECT:
                if(instance.levelSelectPanel != null)
				    instance.levelSelectPanel.SetActive(true);
				break;
            case Panel.PAUSE:
                if(instance.pausePanel != null)
                    instance.pausePanel.SetActive(true);
				if(instance.scorecard != null)
					instance.scorecard.SetActive(true);
				break;
			case Panel.SCORECARD:
                if(instance.scorecard != null)
				    instance.scorecard.SetActive(true);
                break;
			case Panel.INFINITE:
                if(instance.infinitePanel != null)
				    instance.infinitePanel.SetActive(true);
            	break;
		}
	}

	/// <summary>
	/// Clears the saved game before leaving so a finished round is not resumed; otherwise it
	/// follows the same delayed path as Home.
	/// </summary>
	public void HomeFromEnd()
	{
		GameMaster.ClearSavedGame();
		GameMaster.FadeTransitionOverlayIn(0, 1.0f);

		StartCoroutine(HomeDelayed(1.0f));
	}

	public static void GameExpired()
	{
		instance.Home();
	}

	public void Home()
	{
		// The transition overlay fades in over 1 second and HomeDelayed waits the same second, so
		// GameMaster.Home runs once the screen is covered.
		GameMaster.FadeTransitionOverlayIn(0, 1.0f);

		StartCoroutine(HomeDelayed(1.0f));
	}

	private IEnumerator HomeDelayed(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);

		GameMaster.Home();
	}

	public static void DisableGamePanel()
	{
		instance.gamePanel.SetActive(false);
	}

	public static void ShowLoadingIndicator(bool show)
	{
        instance.showLoadingIndicator = show;
	}

	/// <summary>
	/// Infinite mode has its own pause screen, so pausing picks INFINITE instead of PAUSE;
	/// unpausing always returns to the game panel.
	/// </summary>
	public void SetPause(bool pause)
	{
		if(pause)
        {
            if(GameMaster.GetMode() == GameMaster.Mode.INFINITE)
            {
                SetPanel(Panel.INFINITE);
            }
            else
            {
    			SetPanel(Panel.PAUSE);
            }

		}
        else
		{
			SetPanel(Panel.GAME);
		}
	}


    public static void OnScreenshotTakenDelegate(Texture2D screenshot)
    {
        AppAdvisory.SharingSystem.VSSHARE.DOOpenScreenshotButton();
    }

    public void TakeScreenshot()
    {
        // Removing the handler before adding it keeps exactly one subscription no matter how many
        // times a screenshot is taken, so the share button opens once per shot.
        AppAdvisory.SharingSystem.VSSHARE.OnScreenshotTaken -= OnScreenshotTakenDelegate;
        AppAdvisory.SharingSystem.VSSHARE.OnScreenshotTaken += OnScreenshotTakenDelegate;
        AppAdvisory.SharingSystem.VSSHARE.DOTakeScreenShot();
    }

    /// <summary>
    /// When a name is still needed, the round stops at the name panel and SetDisplayName later
    /// calls back with false to post the score; otherwise the score for the current interval,
    /// difficulty and total strokes is posted at once.
    /// </summary>
    public static void SetEnd(bool showDisplayName)
    {
        instance.gameOver = true;
        if(showDisplayName)
        {
            if(HighScoreService.HasDisplayName())
            {
                // Prefills the name field with the stored name so a returning player can confirm
                // it unchanged.
                instance.displayNameInput.text = HighScoreService.GetDisplayName();
            }
            BadgeSelectorController.BuildBadges();
            BadgeSelectorController.SelectBadge(AchievementController.GetBadge());

            SetPanel(Panel.DISPLAY_NAME);
        }
        else
        {
            GameState currentGame = GameMaster.CurrentGame();

            SetPostingScore(true, false);
            HighScoreService.PostScore(
                TimeController.GetCurrentInterval(), 
                currentGame.difficulty, 
                currentGame.TotalStrokes()
                );

            SetPanel(Panel.GAME_END);

			// Invoke finds the method by its string name after 1 second, which gives the end panel
			// time to appear; renaming TakeScreenshot silently breaks this call.
			instance.Invoke("TakeScreenshot", 1.0f);
        }
    }

	/// <summary>
	/// Posts again only when a display name is already stored, with the same interval, difficulty
	/// and stroke total as SetEnd.
	/// </summary>
	public void RetryPostScore()
	{
		if(HighScoreService.HasDisplayName())
		{
			GameState currentGame = GameMaster.CurrentGame();
            
			SetPostingScore(true, false);
			HighScoreService.PostScore(
                TimeController.GetCurrentInterval(),
                currentGame.difficulty,
                currentGame.TotalStrokes()
                );
		}
	}

	/// <summary>
	/// While posting, only the progress marker is changed and the success, failure and retry
	/// markers keep their previous state; when finished, success shows its text and fades it to
	/// transparent over 3 seconds, and failure shows both the failure and retry markers.
	/// </summary>
	public static void SetPostingScore(bool posting, bool success)
	{
		instance.postingScoreProgress.SetActive(posting);
		if(!posting)
		{
			instance.postingScoreSuccess.SetActive(success);
			instance.postingScoreFailure.SetActive(!success);
			instance.postingScoreRetry.SetActive(!success);

			if(success)
			{
				instance.postingScoreSuccess.GetComponent<Text>().DOFade(0.0f, 3.0f);
			}
		}
	}

	public void SetDisplayName()
	{
		// Keeps only ASCII letters, digits, hyphens and asterisks; for example "Ace Golfer!"
		// becomes "AceGolfer".
		string displayName = Regex.Replace(displayNameInput.text, "[^a-zA-Z0-9\\-\\*]", string.Empty);

        displayName = censor.CensorText(displayName);
	
		// The name is accepted only if it is 1 to 12 characters and its length did not change
		// through filtering or censoring; in the example above 9 differs from 11, so nothing is
		// saved and the panel stays open.
		if(displayName.Length == 0 || displayName.Length > 12 || displayName.Length != displayNameInput.text.Length)
		{
		}
		else
		{
			HighScoreService.SetDisplayName(displayName);

            SetEnd(false);
		}
	}

	public static bool OverlayEnabled()
	{
		return instance.overlayEnabled;
	}

	public static void SetOverlayEnabled(bool enabled)
	{
		instance.overlayEnabled = enabled;
	}

	public static void SetTimer2(bool on)
	{
		
	}

	/// <summary>
	/// In normal mode the running total is read from the current game state rather than passed in.
	/// </summary>
	public static void SetStrokes(int strokes, int par)
	{
		instance.strokes.text = strokes.ToString();

		if(GameMaster.GetMode() == GameMaster.Mode.NORMAL)
		{
			SetTotalStrokes(GameMaster.CurrentGame().TotalStrokes());
		}
	}

	public static void SetTotalStrokes(int strokes)
	{
        if(instance.totalStrokes != null)
            instance.totalStrokes.text = strokes.ToString();
	}

	public static void SetPar(int par)
	{
		instance.par.text = "Par " + par.ToString();
	}

	public static void SetHole(int hole)
	{
		instance.holeSquareText.text = hole.ToString();
	}

	public static void SetStrength(bool display, int strength)
	{
		instance.strength.text = strength.ToString();
		instance.strength.gameObject.SetActive(display);
	}

	/// <summary>
	/// Collapses the hole square horizontally over 0.5 s, then swaps in the strokes square at zero
	/// width and grows it back over 0.5 s; ShowHole is the mirror image.
	/// </summary>
	public static void ShowStrokes()
    {
    	if(instance.showingHole)
    	{
	    	instance.showingHole = false;

		    instance.holeSquare.DOScaleX(0.0f, 0.5f).SetEase(Ease.InCirc).OnComplete(
			()=>{
				instance.holeSquare.gameObject.SetActive(false);
				instance.strokesSquare.localScale = new Vector3(0.0f, 1.0f, 1.0f);
				instance.strokesSquare.gameObject.SetActive(true);
				instance.strokesSquare.DOScale(1.0f, 0.5f).SetEase(Ease.OutCirc);
			});
		}
	}

	public static void ShowHole()
	{
		if(!instance.showingHole)
    	{
	    	instance.showingHole = true;

		    instance.strokesSquare.DOScaleX(0.0f, 0.5f).SetEase(Ease.InCirc).OnComplete(
			()=>{
				instance.strokesSquare.gameObject.SetActive(false);
				instance.holeSquare.localScale = new Vector3(0.0f, 1.0f, 1.0f);
				instance.holeSquare.gameObject.SetActive(true);
				instance.holeSquare.DOScale(1.0f, 0.5f).SetEase(Ease.OutCirc);
			});
		}
	}

	/// <summary>
	/// gameState.hole is the 1-based hole being played, so rows for holes before it are filled in
	/// full and the current hole shows only its par.
	/// </summary>
	public static void SetScoreCard(GameState gameState)
	{
		if(GameMaster.GetMode() == GameMaster.Mode.NORMAL)
        {
			int front9par = 0;
			int back9par = 0;
			int front9strokes = 0;
			int back9strokes = 0;

			int currentHole = gameState.hole;

			// Example: on hole 12 this fills indices 0 to 10 (holes 1 to 11), index 11 shows par
			// only, and the front-nine totals appear because 12 is above 9.
			for(int i = 0; i < currentHole - 1; i++)
			{
				instance.scoreCard_par		[i].text = gameState.par[i].ToString();
				instance.scoreCard_strokes	[i].text = gameState.strokes[i].ToString();
				instance.scoreCard_overUnder[i].text = (gameState.strokes[i] - gameState.par[i]).ToString();
			}

			for(int i = 0; i < instance.currentHoleIndicators.Count; i++)
			{
				instance.currentHoleIndicators[i].SetActive(false);
			}

			// Past hole 18 there is no current row or indicator to show, which guards the index
			// against running past the 18 rows.
			if(currentHole < 19)
			{
				instance.scoreCard_par[currentHole - 1].text = gameState.par[currentHole - 1].ToString();

				instance.currentHoleIndicators[currentHole - 1].SetActive(true);
			}

			if(currentHole > 9)
			{
				front9par = 0;
				front9strokes = 0;

				for(int i = 0; i < 9; i++)
				{
					front9par       += gameState.par[i];
					front9strokes   += gameState.strokes[i];
				}

				instance.scoreCard_parTotal_front9			.text = front9par.ToString();
				instance.scoreCard_strokeTotal_front9		.text = front9strokes.ToString();
				instance.scoreCard_overUnderTotal_front9	.text = (front9strokes - front9par).ToString();
			}

			// Back-nine and final totals are written only after the 18th hole is done; the final
			// over/under is the sum of both halves, for example +2 and -1 give +1.
			if(currentHole > 18)
			{
				back9par = 0;
				back9strokes = 0;

				for(int i = 9; i < 18; i++)
				{
					back9par        += gameState.par[i];
					back9strokes    += gameState.strokes[i];
				}

				instance.scoreCard_parTotal_back9			.text = back9par.ToString();
				instance.scoreCard_strokeTotal_back9		.text = back9strokes.ToString();
				instance.scoreCard_overUnderTotal_back9		.text = (back9strokes - back9par).ToString();


				instance.scoreCard_parTotal_final			.text = (front9par + back9par).ToString();
				instance.scoreCard_strokeTotal_final		.text = (front9strokes + back9strokes).ToString();
				instance.scoreCard_overUnderTotal_final		.text = ((back9strokes - back9par) + (front9strokes - front9par)).ToString();
			}
		}
		else
		{
			// Infinite mode leaves the hole in play out of its totals: with TotalPar 12 and the
			// current hole's par 4, the shown par is 8, and strokes are handled the same way.
			int par = gameState.TotalPar() - gameState.par[gameState.hole-1];
			int strokes = gameState.TotalStrokes() - gameState.strokes[gameState.hole-1];
			int overUnder = strokes - par;

			instance.infinite_hole.text = "Hole " + gameState.hole;
			instance.infinite_par.text = "" + par;
			instance.infinite_strokes.text = "" + strokes;
			instance.infinite_overUnder.text = "" + overUnder;
		}
	}

	public static void SetHighScore(int score)
	{
        // -1 marks that there is no best score yet and is shown as dashes.
        if(score == -1)
            instance.highScore.text = "Best: --";
        else
		    instance.highScore.text = "Best: " + score.ToString();
	}

	public static void SetCurrentScore(int score)
	{
		instance.currentScore.text = score.ToString();
	}

	public static void SetCourseName(string name)
	{
		if(instance.courseName != null)
			instance.courseName.text = name;

		if(instance.leaderboardCourseName != null)
			instance.leaderboardCourseName.text = name;
	}

    public static void OpenLeaderboardForDifficulty(int difficulty)
    {
        instance.OpenLeaderboardDifficulty(difficulty);
    }

	public static void SetMulligan(bool available, int mulligansRemaining)
	{
		if(instance.mulliganButton != null)
		{
			instance.mulliganButton.gameObject.SetActive(available);
		}

		if(instance.mulliganDisabledButton != null)
		{
			instance.mulliganDisabledButton.gameObject.SetActive(!available);
		}

		if(instance.mulligansRemaining != null)
		{
			// The denominator is always displayed as 2, whatever count is passed in.
			instance.mulligansRemaining.text = mulligansRemaining.ToString() + "/2";
		}
	}

	/// <summary>
	/// True only when the key exists and holds 1; RateLater does not write it, so it stays false
	/// after that choice.
	/// </summary>
	public static bool IsRated()
	{
		return PlayerPrefs.HasKey(PlayerPrefsKeys.RATED) && PlayerPrefs.GetInt(PlayerPrefsKeys.RATED) == 1;
	}

	public static void OpenRate()
	{
		instance.ratePanel.SetActive(true);
		instance.rate.gameObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
		// Starts the dialog at half size and springs it to full size over 1 second with an elastic
		// ease; OpenMulliganConfirm uses the same animation.
		instance.rate.gameObject.transform.DOScale(new Vector3(1.0f, 1.0f, 1.0f), 1.0f).SetEase(Ease.OutElastic);
	}

	public static void OpenRateLink()
	{
		Application.OpenURL("market://details?id=com.example.vistagolf");
	}

	public void RateConfirm()
	{
		instance.ratePanel.SetActive(false);
		PlayerPrefs.SetInt(PlayerPrefsKeys.RATED, 1);        
		OpenRateLink();
	}

	public void RateClose()
	{
		instance.ratePanel.SetActive(false);
		PlayerPrefs.SetInt(PlayerPrefsKeys.RATED, 1);
	}

	public void RateLater()
	{
		instance.ratePanel.SetActive(false);
	}

	public static void OpenMulliganConfirm()
	{
		instance.confirmMulliganPanel.SetActive(true);
		instance.confirmMulligan.gameObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
		instance.confirmMulligan.gameObject.transform.DOScale(new Vector3(1.0f, 1.0f, 1.0f), 1.0f).SetEase(Ease.OutElastic);
	}

	public static void CloseMulliganConfirm()
	{
		instance.confirmMulliganPanel.SetActive(false);
	}

	/// <summary>
	/// Both panels are disabled and the page reset to 0 before the first request, so the first page
	/// always slides in from the right onto an empty board.
	/// </summary>
	public void OpenLeaderboardDifficulty(int difficulty)
	{
		SetPanel(Panel.LEADERBOARD);

		leaderboardPanel1.Disable();
		leaderboardPanel2.Disable();

		currentLeaderboardPage = 0;

		RequestLeaderboard(currentLeaderboardPage, difficulty, true);
	}

	public void OpenLeaderboard()
	{
        // The share control is hidden while the leaderboard is open and turned back on by
        // CloseLeaderboard.
        screenshotShare.SetActive(false);

		SetPanel(Panel.LEADERBOARD);

		leaderboardPanel1.Disable();
		leaderboardPanel2.Disable();

		currentLeaderboardPage = 0;
		
		RequestLeaderboard(currentLeaderboardPage, GameMaster.CurrentGame().difficulty, true);
	}

	public void CloseLeaderboard()
	{
        if(gameOver)
        {
            SetPanel(Panel.GAME_END);
            screenshotShare.SetActive(true);
        }
        else
        {
            SetPanel(Panel.PAUSE);
            screenshotShare.SetActive(true);
        }
        
	}

	public void IncrementLeadboardPage()
	{
		currentLeaderboardPage++;
		
		RequestLeaderboard(currentLeaderboardPage, GameMaster.CurrentGame().difficulty, true);
	}

	/// <summary>
	/// Going back is blocked at page 0, and the panel slides in from the left.
	/// </summary>
	public void DecrementLeadboardPage()
	{
		if(currentLeaderboardPage > 0)
		{
        	currentLeaderboardPage--;

            RequestLeaderboard(currentLeaderboardPage, GameMaster.CurrentGame().difficulty, false);
		}
	}

    /// <summary>
    /// Jumps to the page holding the player's rank, but only when a rank is known and the panel on
    /// screen is ready for a swipe; rank 25 gives (25 - 1) / 10 = page 2, and rank 10 gives page 0.
    /// </summary>
    public void MyLeadboardRankPage()
    {
        bool panelEnabled = false;

        // When leaderboardToggle is false, panel 1 is the one on screen, so its readiness is
        // checked.
        if(!instance.leaderboardToggle)
        {
            panelEnabled =
                    instance.leaderboardPanel1.gameObject.activeInHierarchy &&
                    instance.leaderboardPanel1.AvailableForSwipe();
        }
        else
        {
            panelEnabled =
                    instance.leaderboardPanel2.gameObject.activeInHierarchy &&
                    instance.leaderboardPanel2.AvailableForSwipe();
        }

        if(panelEnabled && hasRank)
        {
            int page = (myRank - 1) / 10;
            instance.currentLeaderboardPage = page;

            RequestLeaderboard(instance.currentLeaderboardPage,  GameMaster.CurrentGame().difficulty, true);
        }
    }

    public static void MyLeadboardRankPageForDifficulty(int difficulty)
    {
    	bool panelEnabled = false;

    	if(!instance.leaderboardToggle)
        {
            panelEnabled =
                    instance.leaderboardPanel1.gameObject.activeInHierarchy &&
                    instance.leaderboardPanel1.AvailableForSwipe();
        }
        else
        {
            panelEnabled =
                    instance.leaderboardPanel2.gameObject.activeInHierarchy &&
                    instance.leaderboardPanel2.AvailableForSwipe();
        }

        if(panelEnabled && instance.hasRank)
	    {
	        int page = (instance.myRank - 1) / 10;
	        instance.currentLeaderboardPage = page;

	        RequestLeaderboard(instance.currentLeaderboardPage, difficulty, true);
	    }
    }

    /// <summary>
    /// A forward swipe also needs the shown panel to report a next page; SwipeLeft does the same
    /// with a previous page.
    /// </summary>
    public static void SwipeRight(int difficulty)
    {
    	bool panelEnabled = false;

        if(!instance.leaderboardToggle)
        {
            panelEnabled =
                    instance.leaderboardPanel1.gameObject.activeInHierarchy &&
                    instance.leaderboardPanel1.HasNextPage() &&
                    instance.leaderboardPanel1.AvailableForSwipe();
        }
        else
        {
            panelEnabled =
                    instance.leaderboardPanel2.gameObject.activeInHierarchy &&
                    instance.leaderboardPanel2.HasNextPage() &&
                    instance.leaderboardPanel2.AvailableForSwipe();
        }

        if(IsLeaderboardOpen() && panelEnabled)
        {
            IncrementLeadboardPageForDifficulty(difficulty);
        }
    }


    public static void SwipeLeft(int difficulty)
    {
        bool panelEnabled = false;

        if(!instance.leaderboardToggle)
        {
            panelEnabled =
                    instance.leaderboardPanel1.gameObject.activeInHierarchy &&
                    instance.leaderboardPanel1.HasPreviousPage() &&
                    instance.leaderboardPanel1.AvailableForSwipe();
        }
        else
        {
            panelEnabled =
                    instance.leaderboardPanel2.gameObject.activeInHierarchy &&
                    instance.leaderboardPanel2.HasPreviousPage() &&
                    instance.leaderboardPanel2.AvailableForSwipe();
        }

        if(IsLeaderboardOpen() && panelEnabled)
        {
            DecrementLeadboardPageForDifficulty(difficulty);
        }
    }

    public void CycleInfiniteMusic(bool right)
    {
        MusicController.CycleMusic(right);

        // Track indices 0 to 2 have names; any other index leaves the current label unchanged.
        switch(MusicController.GetInfiniteMusicIndex())
        {
            case 0:
                infinite_trackName.text = "Tropical Beach";
                break;
            case 1:
                infinite_trackName.text = "Misty Forest";
                break;
            case 2:
                infinite_trackName.text = "Winter Quiet";
                break;
        }
    }

	public static void IncrementLeadboardPageForDifficulty(int difficulty)
	{
		instance.currentLeaderboardPage++;
		
		RequestLeaderboard(instance.currentLeaderboardPage, difficulty, true);
	}

	/// <summary>
	/// The page number stops at 0, but a request is still sent, so a backward swipe on page 0
	/// reloads that page sliding in from the left.
	/// </summary>
	public static void DecrementLeadboardPageForDifficulty(int difficulty)
	{
        if(instance.currentLeaderboardPage > 0)
        {
    	    instance.currentLeaderboardPage--;
        }

		RequestLeaderboard(instance.currentLeaderboardPage, difficulty, false);
	}

	/// <summary>
	/// Resets the label and hides the rank button until RequestRankCallback writes a fresh result,
	/// so an old rank is never shown for a new page or difficulty.
	/// </summary>
	public static void RequestRank(int difficulty)
	{
		instance.leaderboardRank.text = "My Rank: --";
        instance.hasRank = false;
        instance.leaderboardRankButton.gameObject.SetActive(instance.hasRank);

		HighScoreService.GetScore(TimeController.GetCurrentInterval() , difficulty);
	}

	public static void RequestRankCallback(bool success, Score score)
	{
		if(success)
			instance.leaderboardRank.text = "My Rank: " + score.rank;
        else
            instance.leaderboardRank.text = "My Rank: --";

        if(success)
            instance.hasRank = true;
        else
            instance.hasRank = false;

        if(success)
            instance.myRank = System.Convert.ToInt32(score.rank);

        instance.leaderboardRankButton.gameObject.SetActive(instance.hasRank);
	}

	public static void RequestLeaders()
	{
		HighScoreService.GetLeaders(TimeController.GetCurrentInterval());
	}

	public static void RequestLeadersCallback(bool success, Leaders leaders)
	{
		// Each difficulty follows the same rule: no leaders shows dashes and the placeholder
		// badge, one leader shows their name and badge, and a tie shows "Draw" with the count, for
		// example "Draw (3)", and the placeholder badge.
		if(success)
		{
			if(leaders.easy.Length == 0)
			{
				if(instance.leaders_easy != null)
				{
					instance.leaders_easy.text = "--";
				}

				if(instance.leadersBadge_easy != null)
				{
					instance.leadersBadge_easy.sprite = instance.leadersBadgePlaceholder;
				}
			}
			else if(leaders.easy.Length == 1)
			{
				if(instance.leaders_easy != null)
				{
					instance.leaders_easy.text = leaders.easy[0].displayName;
				}

				if(instance.leadersBadge_easy != null)
				{
					instance.leadersBadge_easy.sprite = BadgeDictionary.GetBadgeSprite(System.Convert.ToInt32(leaders.easy[0].badge));
				}
			}
			else
			{
				if(instance.leaders_easy != null)
				{
					instance.leaders_easy.text = "Draw (" + leaders.easy.Length + ")";
				}

				if(instance.leadersBadge_easy != null)
				{
					instance.leadersBadge_easy.sprite = instance.leadersBadgePlaceholder;
				}
			}

			if(leaders.medium.Length == 0)
			{
				if(instance.leaders_medium != null)
				{
					instance.leaders_medium.text = "--";
				}

				if(instance.leadersBadge_medium != null)
				{
					instance.leadersBadge_medium.sprite = instance.leadersBadgePlaceholder;
				}
			}
			else if(leaders.medium.Length == 1)
			{
				if(instance.leaders_medium != null)
				{
					instance.leaders_medium.text = leaders.medium[0].displayName;
				}

				if(instance.leadersBadge_medium != null)
				{
					instance.leadersBadge_medium.sprite = BadgeDictionary.GetBadgeSprite(System.Convert.ToInt32(leaders.medium[0].badge));
				}
			}
			else
			{
				if(instance.leaders_medium != null)
				{
					instance.leaders_medium.text = "Draw (" + leaders.medium.Length + ")";
				}

				if(instance.leadersBadge_medium != null)
				{
					instance.leadersBadge_medium.sprite = instance.leadersBadgePlaceholder;
				}
			}

			if(leaders.hard.Length == 0)
			{
				if(instance.leaders_hard != null)
				{
					instance.leaders_hard.text = "--";
				}

				if(instance.leadersBadge_hard != null)
				{
					instance.leadersBadge_hard.sprite = instance.leadersBadgePlaceholder;
				}
			}
			else if(leaders.hard.Length == 1)
			{
				if(instance.leaders_hard != null)
				{
					instance.leaders_hard.text = leaders.hard[0].displayName;
				}

				if(instance.leadersBadge_hard != null)
				{
					instance.leadersBadge_hard.sprite = BadgeDictionary.GetBadgeSprite(System.Convert.ToInt32(leaders.hard[0].badge));
				}
			}
			else
			{
				if(instance.leaders_hard != null)
				{
					instance.leaders_hard.text = "Draw (" + leaders.hard.Length + ")";
				}

				if(instance.leadersBadge_hard != null)
				{
					instance.leadersBadge_hard.sprite = instance.leadersBadgePlaceholder;
				}
			}

            if(instance.homeMarquee != null)
                instance.homeMarquee.Set(GetMarqueeMessage(true, leaders));
		}
		else
		{
			// On failure the names show question marks while the badge sprites keep whatever they
			// held before.
			if(instance.leaders_easy != null)
			{
				instance.leaders_easy.text = "??";
			}

			if(instance.leaders_medium != null)
			{
				instance.leaders_medium.text = "??";
			}

			if(instance.leaders_hard != null)
			{
				instance.leaders_hard.text = "??";
			}   
           
            if(instance.homeMarquee != null)
                instance.homeMarquee.Set(GetMarqueeMessage(false, null));

		}
	}

	/// <summary>
	/// Fetches 10 scores starting at offset 10 times the page, so page 3 starts at entry 30,
	/// requests the rank alongside, and slides out the panel currently on screen while the loading
	/// marker shows.
	/// </summary>
	public static void RequestLeaderboard(int page, int difficulty, bool fromRight)
	{
		instance.leaderboardDirection = fromRight;

        instance.leaderboardLoading.SetActive(true);
		HighScoreService.GetScores(TimeController.GetCurrentInterval(), difficulty, 10, 10 * page);
		RequestRank(difficulty);

		// With leaderboardToggle true, panel 2 is the one on screen, so it is the one that moves
		// out.
		if(instance.leaderboardToggle)
		{
			instance.leaderboardPanel2.MoveOut(instance.leaderboardDirection);	
		}
		else
		{
			instance.leaderboardPanel1.MoveOut(instance.leaderboardDirection);	
		}
        
	}

	public static void RequestLeaderboardCallback(bool success, Scores scores) 
	{
		if(success)
		{
            instance.leaderboardError.SetActive(false);
            instance.leaderboardLoading.SetActive(false);
			// Fills and slides in the panel that is not on screen, then flips the toggle so later
			// requests treat it as the shown panel.
			if(instance.leaderboardToggle)
			{
                instance.leaderboardPanel1.Set(success, scores, instance.currentLeaderboardPage);
				instance.leaderboardPanel1.MoveIn(instance.leaderboardDirection);	
			}
			else
			{
                instance.leaderboardPanel2.Set(success, scores, instance.currentLeaderboardPage);
				instance.leaderboardPanel2.MoveIn(instance.leaderboardDirection);	
			}

			instance.leaderboardToggle = !instance.leaderboardToggle;	
		}
		else
		{
            // On failure the toggle is not flipped, so a retry still moves out the same panel.
            instance.leaderboardError.SetActive(true);
            instance.leaderboardLoading.SetActive(false);
		}
	}

	/// <summary>
	/// Builds the home marquee text from the previous interval's leaders; leaders is read only when
	/// success is true, so it may be null on the failure path.
	/// </summary>
	private static string GetMarqueeMessage(bool success, Leaders leaders)
	{
		int interval = TimeController.GetCurrentInterval();

		string message = string.Empty;

		if(success)
		{   
			// Interval 1 has no previous interval to report, so only a greeting is shown; from
			// interval 2 on, course names come from interval - 1 with difficulties 1, 2 and 3 for
			// easy, medium and hard.
			if(interval > 1)
			{
				message += "Welcome to Week " + interval + "!        ";

				message += "Congratulations to last week's leaders!        ";

				if(leaders.easy.Length == 0)
				{
				}
				else if(leaders.easy.Length == 1)
				{
					message += CourseNameGenerator.GetCourseName(interval - 1, 1) + ": <color=\"#00ffffff\">" + leaders.easy[0].displayName + "</color>        ";
				}
				else
				{
					message += CourseNameGenerator.GetCourseName(interval - 1, 1) + ": Draw! ";

					// A tie lists every name in a color tag, separated by commas, with the wide
					// spacing only after the last one; two leaders A and B give "Course: Draw! A,
					// B" followed by spaces.
					for(int i = 0; i < leaders.easy.Length; i++)
					{
						if(i == leaders.easy.Length - 1)
							message += "<color=\"#00ffffff\">" + leaders.easy[i].displayName + "</color>        ";
						else
							message += "<color=\"#00ffffff\">" + leaders.easy[i].displayName + "</color>, ";
					}
				}

				if(leaders.medium.Length == 0)
				{
				}
				else if(leaders.medium.Length == 1)
				{
					message += CourseNameGenerator.GetCourseName(interval - 1, 2) + ": <color=\"#00ffffff\">" + leaders.medium[0].displayName + "</color>        ";
				}
				else
				{
					message += CourseNameGenerator.GetCourseName(interval - 1, 2) + ": Draw! ";

					for(int i = 0; i < leaders.medium.Length; i++)
					{
						if(i == leaders.medium.Length - 1)
							message += "<color=\"#00ffffff\">" + leaders.medium[i].displayName + "</color>        ";
						else
							message += "<color=\"#00ffffff\">" + leaders.medium[i].displayName + "</color>, ";
					}
				}

				if(leaders.hard.Length == 0)
				{
				}
				else if(leaders.hard.Length == 1)
				{
					message += CourseNameGenerator.GetCourseName(interval - 1, 3) + ": <color=\"#00ffffff\">" + leaders.hard[0].displayName + "</color>        ";
				}
				else
				{
					message += CourseNameGenerator.GetCourseName(interval - 1, 3) + ": Draw! ";

					for(int i = 0; i < leaders.hard.Length; i++)
					{
						if(i == leaders.hard.Length - 1)
							message += "<color=\"#00ffffff\">" + leaders.hard[i].displayName + "</color>        ";
						else
							message += "<color=\"#00ffffff\">" + leaders.hard[i].displayName + "</color>, ";
					}
				}

				message += "Good luck this week, thank you for playing!";
			}
			else
			{
				message += "Welcome to the first week of Vista Golf! Thank you for playing!";
			}
		}
		else
		{
			message += "Welcome to Week " + interval + "        " + "Couldn't get last week's leaders :(";
		}

		return message;
	}

    /// <summary>
    /// Builds the word list the Censor uses to filter display names in SetDisplayName; the list is
    /// handed to the Censor constructor once, in Start.
    /// </summary>
    private void BuildCensor()
    {
        IList<string> dictionary = new List<string>()
        {
            "anal"          ,
            "anus"          ,
            "arse"          ,
            "ass"           ,
            "ballsack"      ,
            "balls"         ,
            "bastard"       ,
            "bitch"         ,
            "biatch"        ,
            "bloody"        ,
            "blowjob"       ,
            "blow job"      ,
            "bollock"       ,
            "bollok"        ,
            "boner"         ,
            "boob"          ,
            "bugger"        ,
            "bum"           ,
            "butt"          ,
            "buttplug"      ,
            "clitoris"      ,
            "cock"          ,
            "coon"          ,
            "crap"          ,
            "cunt"          ,
            "damn"          ,
            "dick"          ,
            "dildo"         ,
            "dyke"          ,
            "fag"           ,
            "feck"          ,
            "fellate"       ,
            "fellatio"      ,
            "felching"      ,
            "fuck"          ,
            "fudgepacker"   ,
            "flange"        ,
            "Goddamn"       ,
            "hell"          ,
            "homo"          ,
            "jerk"          ,
            "jizz"          ,
            "knobend"       ,
            "labia"         ,
            "lmao"          ,
            "lmfao"         ,
            "muff"          ,
            "nigger"        ,
            "nigga"         ,
            "omg",
            "penis"         ,
            "piss"          ,
            "poop",
            "prick"         ,
            "pube"          ,
            "pussy"         ,
            "queer"         ,
            "scrotum"       ,
            "sex"           ,
            "shit"          ,
            "slut"          ,
            "smegma"        ,
            "spunk"         ,
            "tit"           ,
            "tosser"        ,
            "turd"          ,
            "twat"          ,
            "vagina"        ,
            "wank"          ,
            "whore"         ,
            "wtf"
        };

        censor = new Censor(dictionary);
    }
}
