/*
 * Acts as the client for a score web service. Static entry points build a URL or a JSON body from
 * the version, week, difficulty and player ID, then run a matching coroutine on the instance
 * registered in Awake. Each coroutine waits for its WWW request and passes its callback a success
 * flag plus either the response text or the error text. The callbacks parse the JSON with
 * JsonUtility and forward the results to UIController, or to AchievementController in the case of
 * CheckRank. Score posts are encrypted with Encryption before sending, and the player's ID and
 * display name are kept in PlayerPrefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public class HighScoreService : MonoBehaviour
{
    /// <summary>
    /// Set in Awake. Every static method dereferences it to start coroutines, so none may run
    /// before this component has woken.
    /// </summary>
    public static HighScoreService instance;
    public static string apiUrl = "http://scores.example";
    public static string key = "YOUR_ENCRYPTION_KEY";
    public static int versionIndex = 1;
    public static string version = "release_v1";

    void Awake()
    {
        instance = this;
    }

    void Start()
    {

    }

    /// <summary>
    /// Sends the same payload as PostScore, but takes the player identity and badge as arguments
    /// instead of reading them from PlayerPrefs and AchievementController.
    /// </summary>
    public static void PostScoreDebug(int week, int difficulty, int score, string userId, string displayName, int badge)
    {
        PostScoreBody postScore = new PostScoreBody();
        postScore.version = version;
        postScore.userid = userId;
        postScore.displayName = displayName;
        postScore.badge = badge.ToString();
        postScore.week = week;
        postScore.difficulty = difficulty.ToString();
        postScore.score = score;

        String endpoint = "/scores";
        string json = JsonUtility.ToJson(postScore);

        instance.StartCoroutine(instance.PostScore(apiUrl + endpoint, json));
    }

    public static void PostScore(int week, int difficulty, int score)
    {
        PostScoreBody postScore = new PostScoreBody();
        postScore.version = version;
        postScore.userid = GetPlayerId();
        postScore.displayName = GetDisplayName();
        postScore.badge = GetBadge().ToString();
        postScore.week = week;
        postScore.difficulty = difficulty.ToString();
        postScore.score = score;

        String endpoint = "/scores";
        string json = JsonUtility.ToJson(postScore);

        // The instance method with the same name is the coroutine; overload resolution picks it by
        // its (string, string) signature.
        instance.StartCoroutine(instance.PostScore(apiUrl + endpoint, json));
    }

    /// <summary>
    /// Only the success flag reaches the UI; the response text is not used.
    /// </summary>
    public void PostScoreCallback(bool success, string response)
    {
        UIController.SetPostingScore(false, success);
    }

    public static void GetScores(int week, int difficulty, int limit, int offset)
    {
        String endpoint = "/scores";
        string url = apiUrl + endpoint;
        url += "?version=" + version;
        url += "&week=" + week.ToString();
        url += "&difficulty=" + difficulty.ToString();
        url += "&limit=" + limit.ToString();
        url += "&offset=" + offset.ToString();


        instance.StartCoroutine(instance.GetScores(url));
    }

    void GetScoresCallback(bool success, string response)
    {
        if (success)
        {
            // JsonUtility cannot read a bare JSON array, so the response is wrapped in an object
            // whose scoreData field matches Scores.
            Scores scores = JsonUtility.FromJson<Scores>("{\"scoreData\":" + response + "}");
            UIController.RequestLeaderboardCallback(true, scores);
        }
        else
        {
            UIController.RequestLeaderboardCallback(false, null);
        }
    }

    public static void GetScore(int week, int difficulty)
    {
        String endpoint = "/score";
        string url = apiUrl + endpoint;
        // The player ID becomes a path segment; GetPlayerId reads it from PlayerPrefs or creates
        // it.
        url += "/" + GetPlayerId();
        url += "?version=" + version;
        url += "&week=" + week.ToString();
        url += "&difficulty=" + difficulty.ToString();

        instance.StartCoroutine(instance.GetScore(url));
    }

    void GetScoreCallback(bool success, string response)
    {
        if (success)
        {
            Score score = JsonUtility.FromJson<Score>(response);
            UIController.RequestRankCallback(true, score);
        }
        else
        {
            UIController.RequestRankCallback(false, null);
        }
    }

    public static void GetLeaders(int week)
    {
        String endpoint = "/leaders";
        string url = apiUrl + endpoint;
        url += "?version=" + version;
        url += "&week=" + week.ToString();

        instance.StartCoroutine(instance.GetLeaders(url));
    }

    void GetLeadersCallback(bool success, string response)
    {
        if (success)
        {
            // JSON keys 1, 2 and 3 cannot map to C# field names, so they are renamed to match the
            // easy, medium and hard fields of Leaders.
            response = response.Replace("\"1\":", "\"easy\":")
                .Replace("\"2\":", "\"medium\":")
                .Replace("\"3\":", "\"hard\":");

            // FilterLeaders replaces any null difficulty array with an empty one before the UI
            // sees it.
            Leaders leaders = FilterLeaders(JsonUtility.FromJson<Leaders>(response));
            UIController.RequestLeadersCallback(true, leaders);
        }
        else
        {
            UIController.RequestLeadersCallback(false, null);
        }
    }

    public static void CheckRank(int difficulty)
    {
        // Ranks are checked for the interval before the current one; for example, interval 7 looks
        // up week 6.
        int week = TimeController.GetCurrentInterval() - 1;

        String endpoint = "/score";
        string url = apiUrl + endpoint;
        url += "/" + GetPlayerId();
        url += "?version=" + version;
        url += "&week=" + week.ToString();
        url += "&difficulty=" + difficulty.ToString();

        instance.StartCoroutine(instance.CheckRank(url));
    }

    void CheckRankCallback(bool success, string response)
    {
        if (success)
        {
            Score score = JsonUtility.FromJson<Score>(response);
            // Score holds rank and difficulty as strings, so they are parsed here; difficulty 1, 2
            // and 3 select easy, medium and hard.
            int rank = System.Convert.ToInt32(score.rank);
            switch (System.Convert.ToInt32(score.difficulty))
            {
                case 1:
                    // The two checks are independent. Rank 1 passes both, so a leader also gets
                    // top-10 progress, while rank 4 gets only top-10 progress.
                    if (rank <= 10)
                        AchievementController.ProgressAchievement(AchievementController.AchievementEnum.TOP10_EASY, 1);

                    if (rank == 1)
                        AchievementController.ProgressAchievement(AchievementController.AchievementEnum.LEADER_EASY, 1);
                    break;
                case 2:
                    if (rank <= 10)
                        AchievementController.ProgressAchievement(AchievementController.AchievementEnum.TOP10_MEDIUM, 1);

                    if (rank == 1)
                        AchievementController.ProgressAchievement(AchievementController.AchievementEnum.LEADER_MEDIUM, 1);
                    break;
                case 3:
                    if (rank <= 10)
                        AchievementController.ProgressAchievement(AchievementController.AchievementEnum.TOP10_HARD, 1);

                    if (rank == 1)
                        AchievementController.ProgressAchievement(AchievementController.AchievementEnum.LEADER_HARD, 1);
                    break;
            }

            // Runs after any successful lookup, even when no achievement progressed; a failed
            // request changes nothing.
            AchievementController.SaveAchievementsExternal();
        }
    }

    /// <summary>
    /// Copies each difficulty's array and substitutes an empty array where the input is null, so
    /// callers can iterate all three without null checks.
    /// </summary>
    Leaders FilterLeaders(Leaders leadersIn)
    {
        List<Score> easy;
        if (leadersIn.easy != null)
        {
            easy = new List<Score>(leadersIn.easy);
        }
        else {
            easy = new List<Score>();
        } 

        List<Score> medium;
        if (leadersIn.medium != null)
        {
            medium = new List<Score>(leadersIn.medium);
        }
        else {
            medium = new List<Score>();
        }

        List<Score> hard;
        if (leadersIn.hard != null)
        {
            hard = new List<Score>(leadersIn.hard);
        }
        else {
            hard = new List<Score>();
        }

        return new Leaders {
            easy = easy.ToArray(),
            medium = medium.ToArray(),
            hard = hard.ToArray()
        };
    }

    private IEnumerator PostScore(string url, string bodyData)
    {
        // A new Encryption for each post means a new random IV each time. The IV is sent as plain
        // text next to the ciphertext so the server can decrypt with the shared key.
        Encryption encryption = new Encryption(key);
        PostScoreRequest request = new PostScoreRequest();
        request.cipherText = Convert.ToBase64String(encryption.Encrypt(bodyData));
        request.iv = encryption.GetIV();

        Dictionary<string, string> postHeader = new Dictionary<string, string>();
        postHeader.Add("Content-Type", "application/json");
        // Passing a body makes WWW send a POST, and the header marks the encrypted envelope as
        // JSON.
        var www = new WWW(url, System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(request)), postHeader);
        yield return www;

        while (!www.isDone)
        {
            yield return null;
        }

        // A non-empty error string counts as failure, and its text is passed in place of the
        // response.
        if (!string.IsNullOrEmpty(www.error))
        {
            PostScoreCallback(false, www.error);
        }
        else
        {
            PostScoreCallback(true, www.text);
        }
    }

    private IEnumerator GetScores(string url)
    {
        var www = new WWW(url);
        yield return www;

        while (!www.isDone)
        {
            yield return null;
        }

        if (!string.IsNullOrEmpty(www.error))
        {
            GetScoresCallback(false, www.error);
        }
        else
        {
            GetScoresCallback(true, www.text);
        }
    }

    private IEnumerator GetScore(string url)
    {
        var www = new WWW(url);
        yield return www;

        while (!www.isDone)
        {
            yield return null;
        }

        if (!string.IsNullOrEmpty(www.error))
        {
            GetScoreCallback(false, www.error);
        }
        else
        {
            GetScoreCallback(true, www.text);
        }
    }

    private IEnumerator CheckRank(string url)
    {
        var www = new WWW(url);
        yield return www;

        while (!www.isDone)
        {
            yield return null;
        }

        if (!string.IsNullOrEmpty(www.error))
        {
            CheckRankCallback(false, www.error);
        }
        else
        {
            CheckRankCallback(true, www.text);
        }
    }

    private IEnumerator GetLeaders(string url)
    {
        var www = new WWW(url);
        yield return www;

        while (!www.isDone)
        {
            yield return null;
        }

        if (!string.IsNullOrEmpty(www.error))
        {
            GetLeadersCallback(false, www.error);
        }
        else
        {
            GetLeadersCallback(true, www.text);
        }
    }

    public static bool HasDisplayName()
    {
        string key = "displayName";
        return PlayerPrefs.HasKey(key);
    }

    /// <summary>
    /// All display-name methods share the displayName key. This one returns an empty string when
    /// nothing is stored.
    /// </summary>
    public static string GetDisplayName()
    {
        string key = "displayName";
        if (PlayerPrefs.HasKey(key))
        {
            return PlayerPrefs.GetString(key);
        }
        else
        {
            return string.Empty;
        }
    }

    public static void SetDisplayName(string displayName)
    {
        string key = "displayName";
        PlayerPrefs.SetString(key, displayName);
    }

    public static void DeleteDisplayName()
    {
        string key = "displayName";
        PlayerPrefs.DeleteKey(key);
    }

    /// <summary>
    /// Creates the ID on first use and saves it, so later calls and score posts reuse the same
    /// value.
    /// </summary>
    public static string GetPlayerId()
    {
        string key = "userId";
        if (PlayerPrefs.HasKey(key))
        {
            return PlayerPrefs.GetString(key);
        }
        else
        {
            string userId = GenerateUserId();
            PlayerPrefs.SetString(key, userId);
            return userId;
        }
    }

    private static string GenerateUserId()
    {
        var rng = new RNGCryptoServiceProvider();
        // 24 bytes encode to exactly 32 Base64 characters with no padding. The regex then strips +
        // and /, so the ID has 32 characters or fewer, for example 30 if two such characters
        // occurred.
        byte[] buffer = new byte[24];
        rng.GetBytes(buffer);
        string base64 = Convert.ToBase64String(buffer);
        base64 = Regex.Replace(base64, @"[^a-zA-Z0-9\-]", string.Empty);
        
        return base64;
    }

    private static int GetBadge()
    {
        return AchievementController.GetBadge();
    }
}
