/*
 * Fills a scrolling grid with one button per unlocked badge and keeps the chosen badge shown and
 * highlighted. RebuildBadges destroys the old buttons, lays out new ones from
 * AchievementController's unlocked list, then reselects the stored badge. Clicking a button calls
 * SelectBadge, which stores the choice through AchievementController and marks only the matching
 * selector as selected. The static methods reach the component through the instance set in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BadgeSelectorController : MonoBehaviour
{
    public static BadgeSelectorController instance;
    public Image homePanelBadgeDisplay;
    public GameObject badgeContentParent;
    public RectTransform badgeContentMaskArea;
    public ScrollRect badgeScrollRect;

    public List<BadgeSelector> badgeSelectors;

    public Button badgePrefab;
    // Use this for initialization
    void Awake()
    {
        instance = this;
    }

    public static void RebuildBadges()
    {
        if (instance != null)
        {
            instance.ResetBadgesInternal();
            instance.BuildBadgesInternal();
            SelectBadge(AchievementController.GetBadge());
        }
    }

    public static void BuildBadges()
    {
        // Unlike RebuildBadges, this neither checks instance for null nor removes existing
        // buttons.
        instance.BuildBadgesInternal();
    }

    public void ResetBadgesInternal()
    {
        if (badgeSelectors != null && badgeSelectors.Count > 0)
        {
            foreach (BadgeSelector badgeSelector in badgeSelectors)
            {
                Destroy(badgeSelector.gameObject);
            }
            badgeSelectors.Clear();
        }
    }

    public void BuildBadgesInternal()
    {
        // A fresh list is made without destroying the old buttons, so ResetBadgesInternal must run
        // first when badges already exist.
        badgeSelectors = new List<BadgeSelector>();

        List<Sprite> badgesDictionary = BadgeDictionary.GetBadgesDictionary();

        int[] unlockedBadgeInts = AchievementController.GetUnlockedBadges();

        Queue<int> unlockedBadgeIntsQueue = new Queue<int>();

        foreach(int i in unlockedBadgeInts)
        {
            unlockedBadgeIntsQueue.Enqueue(i);
        }

        int badgeCount = 0;
        // There are five columns and at least five rows. For example, 12 badges give max(5, 3) = 5
        // rows and middle 2, while 27 give 6 rows and middle 2.5.
        int rows = Mathf.Max(5,unlockedBadgeInts.Length / 5 + 1);
        float middle = (rows - 1) * 1.0f / 2;

        // Rows fill from the top down and columns left to right, 100 units apart and centred on
        // zero, so with 5 rows the first badge sits at (-200, 200).
        for (int j = rows - 1; j >= 0; j--)
        {
            for (int i = -2; i <= 2; i++)
            {
                if (unlockedBadgeIntsQueue.Count > 0)
                {
                    int badgeIndex = unlockedBadgeIntsQueue.Dequeue();

                    Button badge = Instantiate(badgePrefab);
                    badge.transform.SetParent(badgeContentParent.transform);
                    RectTransform t = badge.GetComponent<RectTransform>();
                    t.anchoredPosition = new Vector3(i * 100, (j - middle) * 100);
                    t.localScale = new Vector3(1, 1, 1);
                    // badgeIndex is declared inside the loop, so each listener captures its own
                    // badge number.
                    badge.onClick.AddListener(() =>
                    {
                        SelectBadge(badgeIndex);
                    });

                    badgeSelectors.Add(badge.GetComponent<BadgeSelector>());
                    badgeSelectors[badgeCount].SetSprite(BadgeDictionary.GetBadgeSprite(badgeIndex));
                    badgeSelectors[badgeCount].badgeIndex = badgeIndex;
                    badgeSelectors[badgeCount].Enable();

                    badgeCount++;
                }
            }
        }
        badgeContentParent.GetComponent<RectTransform>().sizeDelta = new Vector2(500, rows * 100);
        badgeScrollRect.verticalNormalizedPosition = 1;
    }

    public static void SelectBadge(int badgeIndex)
    {
        if (instance.homePanelBadgeDisplay != null)
        {
            instance.homePanelBadgeDisplay.sprite = BadgeDictionary.GetBadgeSprite(badgeIndex);
        }

        AchievementController.SetBadge(badgeIndex);
        // Reading the badge back makes the highlight follow what AchievementController stored, not
        // the raw argument.
        badgeIndex = AchievementController.GetBadge();
        foreach(BadgeSelector badgeSelector in instance.badgeSelectors)
        {
            if(badgeIndex == badgeSelector.badgeIndex)
            {
                badgeSelector.Select();
            }
            else
            {
                badgeSelector.Deselect();
            }
        }

    }

}
