/*
 * Writes rank, name and score text into one row, and either shows the badge sprite from
 * BadgeDictionary or hides the badge when the index is -1.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardRow : MonoBehaviour {
    public Text rank;
    public Text displayName;
    public Text score;
    public Image badge;

    public void Set (string _rank, string _displayName, string _score, int _badge) {
        rank.text = _rank;
        displayName.text = _displayName;
        score.text = _score;
        if (_badge == -1) {
            badge.gameObject.SetActive(false);
        } else {
            badge.sprite = BadgeDictionary.GetBadgeSprite(_badge);
            badge.gameObject.SetActive(true);
        }
    }
}
