/*
 * Pops up a message panel. Show scales the panel from half size to full with an elastic ease and
 * makes its images and texts fully opaque. After showTime seconds, each element fades to
 * transparent over fadeTime. The showing flag stays true from Show until both periods have passed,
 * which is six seconds with the defaults.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MulliganMessage : MonoBehaviour {

    public Image background;

    public Image buttonImage;
    public Image buttonIcon;

    public Text text;
    public Text text2;

    public bool showing = false;

    float showTime = 5f;
    float fadeTime = 1f;

    public void Show() {
        showing = true;
        // Cancels the fade and completion coroutines from an earlier Show, so a repeated call
        // restarts the full timing instead of fading early.
        StopAllCoroutines();

        // Reset scale
        gameObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);

        gameObject.transform.DOScale(new Vector3(1f, 1f, 1f), 1f).SetEase(Ease.OutElastic);

        // Fade in the images
        ShowElement(background);
        ShowElement(buttonImage);
        ShowElement(buttonIcon);

        // Fade in the text
        ShowElement(text);
        ShowElement(text2);

        // For whole message
        StartCoroutine(CompleteShow());
    }

    private IEnumerator CompleteShow() {
        yield return new WaitForSeconds(showTime + fadeTime);
        showing = false;
    }

    private void ShowElementTransparent(Image image) {
        Color newColor = image.color;
        newColor.a = 0.588f;
        image.color = newColor;
        StartCoroutine(DelayedFadeElement(image));
    }

    private void ShowElement(Image image) {
        // Kills tweens that target this image, such as a fade already running, so they cannot
        // override the alpha set next.
        DOTween.Kill(image);
        Color newColor = image.color;
        newColor.a = 1f;
        image.color = newColor;
        StartCoroutine(DelayedFadeElement(image));
    }

    private IEnumerator DelayedFadeElement(Image image) {
        yield return new WaitForSeconds(showTime);
        Color toColor = image.color;
        toColor.a = 0;
        image.DOColor(toColor, fadeTime).SetEase(Ease.InCirc);
    }

    private void ShowElement(Text text) {
        DOTween.Kill(text);
        Color newColor = text.color;
        newColor.a = 1f;
        text.color = newColor;
        StartCoroutine(DelayedFadeElement(text));
    }

    private IEnumerator DelayedFadeElement(Text text) {
        yield return new WaitForSeconds(showTime);
        Color toColor = text.color;
        toColor.a = 0;
        text.DOColor(toColor, fadeTime).SetEase(Ease.InCirc);
    }
}
