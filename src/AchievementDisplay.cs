/*
 * Fills one achievement row in a list. The title is always shown. The description is masked as
 * "???" while a hidden achievement is incomplete, or gets a count such as "Hit 100 shots (42/100)"
 * when showProgress is set. The badge sprite is tinted enabledColor or disabledColor by
 * completion.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementDisplay : MonoBehaviour
{
	public RectTransform rectTransform;
	public Text title;
	public Text description;
	public Image badge;
	public Color disabledColor;
	public Color enabledColor;

	public void Set (AchievementController.Achievement achievement, RectTransform maskArea)
	{
		title.text = achievement.title;

		bool completed = achievement.IsCompleted ();

		if (achievement.hidden && !completed) {
			description.text = "???";
		} else if (achievement.showProgress && !completed) {
			description.text = achievement.description + " (" + achievement.progress.ToString () + "/" + achievement.threshold + ")";
		} else {
			description.text = achievement.description;
		}

		if (completed) {
			badge.color = enabledColor;
		} else {
			badge.color = disabledColor;
		}

		badge.sprite = BadgeDictionary.GetBadgeSprite (achievement.badge);
	}
}
