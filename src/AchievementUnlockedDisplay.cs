/*
 * Plays the unlock popup. Show fills the badge, title and description, scales the panel from half
 * to full size, makes each element opaque and, after showTime, fades it out over fadeTime with
 * DOTween. showing stays true until both times have passed, and AchievementController polls it to
 * decide when the next queued popup may start.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AchievementUnlockedDisplay : MonoBehaviour {
	public Image background;
	public Image badgeBackground;
	public Image badge;
	public Text title;
	public Text description;

	public bool showing;

	private float showTime = 3f;
	private float fadeTime = 1f;

	public void Show (AchievementController.Achievement achievement)
	{
		showing = true;
		badge.sprite = BadgeDictionary.GetBadgeSprite (achievement.badge);
		title.text = achievement.title;
		description.text = achievement.description;

		transform.localScale = new Vector3 (.5f, .5f, .5f);
		transform.DOScale (new Vector3 (1, 1, 1), 1f).SetEase (Ease.OutElastic);

		ShowElement (background);
		ShowElement (badgeBackground);
		ShowElement (badge);
		ShowElement (title);
		ShowElement (description);

		StartCoroutine (CompleteShow ());
	}

	/// <summary>
	/// Waits 3 + 1 = 4 seconds, matching the end of the fades, before clearing showing.
	/// </summary>
	IEnumerator CompleteShow ()
	{
		yield return new WaitForSeconds (showTime + fadeTime);
		showing = false;
	}

	void ShowElementTransparent (Image image)
	{
		Color color = image.color;
		color.a = .588f;
		image.color = color;
		StartCoroutine (DelayedFadeElement (image));
	}

	void ShowElement (Image image)
	{
		Color color = image.color;
		color.a = 1f;
		image.color = color;
		StartCoroutine (DelayedFadeElement (image));
	}

	/// <summary>
	/// Fades only alpha to 0 and keeps the element's RGB tint. The next Show restores alpha to 1.
	/// </summary>
	IEnumerator DelayedFadeElement (Image image)
	{
		yield return new WaitForSeconds (showTime);

		Color toColor = image.color;
		toColor.a = 0f;

		image.DOColor (toColor, fadeTime).SetEase (Ease.InCirc);
	}

	void ShowElement (Text text)
	{
		Color color = text.color;
		color.a = 1f;
		text.color = color;
		StartCoroutine (DelayedFadeElement (text));
	}

	IEnumerator DelayedFadeElement (Text text)
	{
		yield return new WaitForSeconds (showTime);

		Color toColor = text.color;
		toColor.a = 0f;

		text.DOColor (toColor, fadeTime).SetEase (Ease.InCirc);
	}
}
