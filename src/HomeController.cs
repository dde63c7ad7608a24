/*
 * Drives the home screen. On start it builds the name filter, sets music and colors, decides
 * whether a saved game can be resumed, lays out achievement rows and fills the name and
 * infinite-hole labels. Menu buttons call the public methods, which either switch the single
 * visible panel through SetPanel or start a one-second fade and then hand control to GameMaster
 * after a coroutine wait. The static instance, assigned in Awake, lets static entry points such as
 * IntervalRollover and RebuildAchievements reach the live screen. CheckForResume writes
 * resumeCourse and Resume reads it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class HomeController : MonoBehaviour {

    /// <summary>
    /// Set in Awake, so it refers to the most recently awoken home screen and lets static methods
    /// reach it.
    /// </summary>
    public static HomeController instance;

    public Button resumeButton;
    public Text resumeDisplay_course;
    public Text resumeDisplay_hole;

    public Button newGameButton_small;
    public Button newGameButton_big;

    public Text homePanelNameDisplay;
    public GameObject homePanel;
	public GameObject displayNamePanel;
	public GameObject achievementsPanel;
	public GameObject settingsPanel;
    public GameObject aboutPanel;

    /// <summary>
    /// Difficulty of the saved game, copied in CheckForResume; it stays 1 when nothing can be
    /// resumed.
    /// </summary>
    private int resumeCourse = 1;

    public InputField displayNameInput;

    public List<AchievementDisplay> achievementDisplays;
    public AchievementDisplay achievementDisplayPrefab;
    public GameObject achievementContentParent;
    public RectTransform achievementContentMaskArea;
    public ScrollRect achievementScrollRect;

    public Text infiniteHole;

    public GameObject title;

    /// <summary>
    /// Created by BuildCensor at the top of Start, and CloseDisplayName depends on it being set.
    /// </summary>
    public Censor censor;

    public enum Panel
    {
        HOME,
        DISPLAY_NAME,
        ACHIEVEMENTS,
		SETTINGS,
        ABOUT
    }

    private void Awake() {
        instance = this;
    }

    // Use this for initialization
    private void Start () {

        // Runs first so the censor exists before any name edit can be closed.
        BuildCensor();
        
        MusicController.PlayMusic(MusicController.Music.TROPICAL);
        ColorController.SetColor(1);
        ColorController.StillWater();

        // Chooses between the resume layout and the lone big new-game button before the rest of
        // the screen is filled.
        CheckForResume();

        BuildAchievements();
        BadgeSelectorController.RebuildBadges();
        BadgeSelectorController.SelectBadge(AchievementController.GetBadge());
        
        infiniteHole.text = GameMaster.GetInfiniteHole().ToString();

        if (HighScoreService.HasDisplayName())
        {
            displayNameInput.text = HighScoreService.GetDisplayName();
            homePanelNameDisplay.text = HighScoreService.GetDisplayName();
        } else {
            displayNameInput.text = String.Empty;
            homePanelNameDisplay.text = String.Empty;
        }
        
        int currentInterval = TimeController.GetCurrentInterval();

        // Requests leaders for the interval before the current one, so a current interval of 7
        // asks for 6.
        HighScoreService.GetLeaders(currentInterval - 1);
    }

    public static void IntervalRollover()
    {
        instance.Reload();
    }

    public void Reload()
    {
        // Reload, NewGame, Resume and Infinite share one pattern: start a one-second overlay fade,
        // then run the GameMaster transition after a coroutine waits that same second, so the
        // switch follows the fade.
        GameMaster.FadeTransitionOverlayIn(0, 1.0f);
        StartCoroutine(ReloadDelayed(1.0f));
    }

    private IEnumerator ReloadDelayed(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        GameMaster.Home();
    }

    public void NewGame()
    {
        GameMaster.FadeTransitionOverlayIn(0, 1.0f);
        StartCoroutine(NewGameDelayed(1.0f));
    }

    private IEnumerator NewGameDelayed(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        GameMaster.LevelSelect();
    }

    public void Resume()
    {
        // The first argument is the saved difficulty less one, so a resumeCourse of 3 passes 2;
        // with nothing saved it passes 0, like the other transitions.
        GameMaster.FadeTransitionOverlayIn(resumeCourse - 1, 1.0f);
        StartCoroutine(ResumeDelayed(1.0f));
    }

    private IEnumerator ResumeDelayed(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        GameMaster.Resume();
    }

    public void Infinite()
    {
        GameMaster.FadeTransitionOverlayIn(0, 1.0f);
        StartCoroutine(InfiniteDelayed(1.0f));
    }

    private IEnumerator InfiniteDelayed(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        GameMaster.Infinite();
    }

    private void CheckForResume()
    {
        if (GameMaster.HasSavedGame())
        {
            GameState currentGame = GameMaster.LoadGame();

            // Only a save from the current interval can be resumed; an older save is cleared and
            // the resume controls are hidden.
            if (currentGame.interval == TimeController.GetCurrentInterval())
            {
                resumeCourse = currentGame.difficulty;
                UpdateResumeDisplay(true, CourseNameGenerator.GetCourseName(currentGame.interval, currentGame.difficulty), currentGame.hole);
            }
            else
            {
                GameMaster.ClearSavedGame();
                UpdateResumeDisplay(false, null, 0);
            }
        }
        else
        {
            UpdateResumeDisplay(false, null, 0);
        }
    }

    /// <summary>
    /// When display is true it shows the resume button, both labels and the small new-game button
    /// and hides the big one; false does the reverse. Text is only written when showing, so hole 4
    /// reads "Hole 4", and hidden labels keep their previous text.
    /// </summary>
    private void UpdateResumeDisplay(bool display, string courseName, int hole)
    {
        if (display)
        {
            resumeDisplay_course.text = courseName;
            resumeDisplay_hole.text = "Hole " + hole.ToString();
        }

        resumeButton.gameObject.SetActive(display);
        resumeDisplay_course.gameObject.SetActive(display);
        resumeDisplay_hole.gameObject.SetActive(display);
        newGameButton_small.gameObject.SetActive(display);
        newGameButton_big.gameObject.SetActive(!display);
    }

    public void CloseDisplayName()
    {
        string typedName = displayNameInput.text;
        // Keeps only ASCII letters, digits, '-' and '*', so "Bo b!" becomes "Bob".
        string cleanName = Regex.Replace(displayNameInput.text, "[^a-zA-Z0-9\\-\\*]", String.Empty);
        cleanName = censor.CensorText(cleanName);

        displayNameInput.text = cleanName;
        
        // An empty result, whether typed empty or stripped to nothing, deletes the stored name and
        // clears the label.
        if (cleanName.Length == 0) {
            HighScoreService.DeleteDisplayName();
            homePanelNameDisplay.text = cleanName;
            SetPanel(Panel.HOME);
        } else if (cleanName.Length > 12 || cleanName.Length != typedName.Length) {
            // do not save, revert and close
            SetPanel(Panel.HOME);
            displayNameInput.text = HighScoreService.GetDisplayName();
        } else {
            HighScoreService.SetDisplayName(cleanName);
            homePanelNameDisplay.text = cleanName;
            SetPanel(Panel.HOME);
        }
    }

    public void OpenHome()
    {
        SetPanel(Panel.HOME);
    }

    public void OpenDisplayName()
    {
        SetPanel(Panel.DISPLAY_NAME);
    }

    public void OpenAchievements()
    {
        SetPanel(Panel.ACHIEVEMENTS);
    }

    public void OpenSettings()
    {
		SetPanel(Panel.SETTINGS);
    }

    public void OpenAbout()
    {
        SetPanel(Panel.ABOUT);
    }

    /// <summary>
    /// Each value leaves exactly one panel active. The overlay is on for every panel except HOME,
    /// and the title image is hidden only on ABOUT and SETTINGS.
    /// </summary>
    public void SetPanel(Panel panel)
    {
        homePanel.SetActive(panel == Panel.HOME);
        displayNamePanel.SetActive(panel == Panel.DISPLAY_NAME);
        achievementsPanel.SetActive(panel == Panel.ACHIEVEMENTS);
		settingsPanel.SetActive(panel == Panel.SETTINGS);
        aboutPanel.SetActive(panel == Panel.ABOUT);

        UIController.SetOverlayEnabled(panel != Panel.HOME);
        title.GetComponent<Image>().enabled = panel != Panel.ABOUT && panel != Panel.SETTINGS;
    }

    public static void RebuildAchievements()
    {
        // Does nothing until a HomeController has woken.
        if (instance != null)
        {
            instance.ResetAchievementsInternal();
            instance.BuildAchievements();
        }
    }

    protected void ResetAchievementsInternal()
    {
        // Destroys each row's GameObject before clearing the list, so no rows stay under the
        // content parent.
        if (achievementDisplays != null && achievementDisplays.Count > 0)
        {
            foreach (AchievementDisplay display in achievementDisplays)
            {
                Destroy(display.gameObject);
            }

            achievementDisplays.Clear();
        }
    }

    protected void BuildAchievements()
    {

        // add achievements
        achievementDisplays = new List<AchievementDisplay>();

        List<AchievementController.Achievement> achievements = AchievementController.GetAchievements();

        // Counts from 1 so row i sits at y = -110 * i, which puts the first row at -110 and the
        // third at -330; achievements[i - 1] maps back to the zero-based list.
        for (int i = 1; i <= achievements.Count; i++)
        {
            AchievementDisplay achievementDisplay = Instantiate(achievementDisplayPrefab);

            achievementDisplay.transform.SetParent(achievementContentParent.transform);
            // Resets scale after SetParent, which keeps world scale by default and could otherwise
            // leave the row resized.
            achievementDisplay.rectTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            achievementDisplay.rectTransform.anchoredPosition = new Vector2(0.0f, -110 * i);
            
            achievementDisplay.Set(achievements[i - 1], achievementContentMaskArea);
            achievementDisplays.Add(achievementDisplay);
        }

        // Height is one 110 slot more than the row count to match the first row's offset, so 5
        // achievements give 660.
        achievementContentParent.GetComponent<RectTransform>().sizeDelta = new Vector2(500.0f, (achievements.Count + 1) * 110.0f);
        // A value of 1 scrolls the list back to the top after each build.
        achievementScrollRect.verticalNormalizedPosition = 1.0f;
    }

    public void OpenURL(string url)
    {
        Application.OpenURL(url);
    }
    
    /// <summary>
    /// The whole list goes to the Censor constructor, and CensorText in CloseDisplayName applies
    /// it.
    /// </summary>
    private void BuildCensor()
    {
        IList<string> badWords = new List<string>();
        badWords.Add("anal");
        badWords.Add("anus");
        badWords.Add("arse");
        badWords.Add("ass");
        badWords.Add("ballsack");
        badWords.Add("balls");
        badWords.Add("bastard");
        badWords.Add("bitch");
        badWords.Add("biatch");
        badWords.Add("bloody");
        badWords.Add("blowjob");
        badWords.Add("blow job");
        badWords.Add("bollock");
        badWords.Add("bollok");
        badWords.Add("boner");
        badWords.Add("boob");
        badWords.Add("bugger");
        badWords.Add("bum");
        badWords.Add("butt");
        badWords.Add("buttplug");
        badWords.Add("clitoris");
        badWords.Add("cock");
        badWords.Add("coon");
        badWords.Add("crap");
        badWords.Add("cunt");
        badWords.Add("damn");
        badWords.Add("dick");
        badWords.Add("dildo");
        badWords.Add("dyke");
        badWords.Add("fag");
        badWords.Add("feck");
        badWords.Add("fellate");
        badWords.Add("fellatio");
        badWords.Add("felching");
        badWords.Add("fuck");
        badWords.Add("fudgepacker");
        badWords.Add("flange");
        badWords.Add("Goddamn");
        badWords.Add("hell");
        badWords.Add("homo");
        badWords.Add("jerk");
        badWords.Add("jizz");
        badWords.Add("knobend");
        badWords.Add("labia");
        badWords.Add("lmao");
        badWords.Add("lmfao");
        badWords.Add("muff");
        badWords.Add("nigger");
        badWords.Add("nigga");
        badWords.Add("omg");
        badWords.Add("penis");
        badWords.Add("piss");
        badWords.Add("poop");
        badWords.Add("prick");
        badWords.Add("pube");
        badWords.Add("pussy");
        badWords.Add("queer");
        badWords.Add("scrotum");
        badWords.Add("sex");
        badWords.Add("shit");
        badWords.Add("slut");
        badWords.Add("smegma");
        badWords.Add("spunk");
        badWords.Add("tit");
        badWords.Add("tosser");
        badWords.Add("turd");
        badWords.Add("twat");
        badWords.Add("vagina");
        badWords.Add("wank");
        badWords.Add("whore");
        badWords.Add("wtf");

        censor = new Censor(badWords);
    }
}
