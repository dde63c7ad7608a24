/*
 * Fills the row widgets from a Scores result, sets the page buttons and page label, and slides the
 * panel horizontally between off-screen positions and the center with half-second eased tweens.
 * The loaded flag gates swipes. MoveIn and MoveOut clear it, and only the move-in tween's
 * completion callback sets it again through FinishLoading. A panel that has slid out therefore
 * stays unavailable for swiping. Start parks the panel at rightPos before any move.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LeaderboardPanel : MonoBehaviour {
    public RectTransform rect;
    public Button leaderboardPanel_incrementPage;
    public Button leaderboardPanel_decrementPage;
    public Text leaderboardPanel_pageNumber;
    public List<LeaderboardRow> leaderboardRows;

    public bool hasPreviousPage;
    public bool hasNextPage;

    public bool loaded;

    void Start () {
        rect.anchoredPosition = rightPos;
    }

    public void Set (bool success, Scores scores, int page) {
        gameObject.SetActive(true);

        // When success is false, the panel is still activated, but the rows, buttons and label
        // keep their previous contents.
        if (success) {
            for (int i = 0; i < leaderboardRows.Count; i++) {
                if (i < scores.scoreData.Length) {
                    leaderboardRows[i].Set(scores.scoreData[i].rank, scores.scoreData[i].displayName, scores.scoreData[i].score.ToString(), System.Convert.ToInt32(scores.scoreData[i].badge));
                } else {
                    // Rows beyond the returned entries are blanked, and the badge index -1 makes
                    // the row hide its badge.
                    leaderboardRows[i].Set(string.Empty, string.Empty, string.Empty, -1);
                }
            }

            hasPreviousPage = page > 0;
            // A full page is taken to mean another may follow: 10 rows and 10 entries gives true,
            // and 7 entries gives false.
            hasNextPage = leaderboardRows.Count == scores.scoreData.Length;

            leaderboardPanel_decrementPage.gameObject.SetActive(hasPreviousPage);
            leaderboardPanel_incrementPage.gameObject.SetActive(hasNextPage);
            // The page is zero-based, so page 0 shows "1".
            leaderboardPanel_pageNumber.text = (page + 1).ToString();
        }
    }

    public bool HasNextPage () {
        return hasNextPage;
    }

    public bool HasPreviousPage () {
        return hasPreviousPage;
    }

    public bool AvailableForSwipe () {
        return loaded;
    }

    public void MoveIn (bool fromRight) {
        loaded = false;
        if (fromRight) {
            rect.anchoredPosition = rightPos;
            rect.DOAnchorPos(Vector2.zero, 0.5f).SetEase(Ease.InOutQuad).OnComplete(FinishLoading);
        } else {
            rect.anchoredPosition = leftPos;
            rect.DOAnchorPos(Vector2.zero, 0.5f).SetEase(Ease.InOutQuad).OnComplete(FinishLoading);
        }
    }

    public void MoveOut (bool toLeft) {
        loaded = false;
        if (toLeft) {
            rect.DOAnchorPos(leftPos, 0.5f).SetEase(Ease.InOutQuad);
        } else {
            rect.DOAnchorPos(rightPos, 0.5f).SetEase(Ease.InOutQuad);
        }
    }

    public void FinishLoading () {
        loaded = true;
    }

    public void Disable () {
        rect.gameObject.SetActive(false);
    }

    public static Vector2 rightPos = new Vector2(1000, 0);
    public static Vector2 leftPos = new Vector2(-1000, 0);
}
