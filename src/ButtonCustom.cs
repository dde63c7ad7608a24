/*
 * Restyles a UI button when it wakes and swaps its built-in transition for a scale-and-sound press
 * effect. Awake recolors the button, its second Image and its Text when changeColors is set, and
 * adds a drop shadow. It also adds an EventTrigger: pointer-down shrinks the object to 0.9 and
 * pointer-up restores it to 1, each over 0.15 seconds.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ButtonCustom : MonoBehaviour
{
    Button button;
    Image buttonImage;
    Image image;
    Text text;

    public bool changeColors = true;

    void Awake()
    {

        button = GetComponent<Button>();
        buttonImage = GetComponent<Image>();
        // Index 1 is used because GetComponentsInChildren lists this object's own Image first. The
        // hierarchy must hold at least two Images or this throws.
        image = GetComponentsInChildren<Image>()[1];
        text = GetComponentInChildren<Text>();

        if (changeColors)
        {
            if (buttonImage != null)
            {
                buttonImage.color = Color.white;
            }
            if (image != null)
            {
                image.color = new Color(0.59f, 0.59f, 0.59f);
            }
            if (text != null)
            {
                text.color = new Color(0.42f, 0.42f, 0.42f);
            }
        }

        Shadow shadow = gameObject.AddComponent<Shadow>();

        shadow.effectColor = new Color(0, 0, 0, 100 / 255.0f);
        shadow.effectDistance = new Vector2(5, -5);

        // With the transition off, the scale tween is the only press feedback.
        button.transition = Selectable.Transition.None;

        EventTrigger trigger = gameObject.AddComponent<EventTrigger>();
        var pointerDown = new EventTrigger.Entry();
        pointerDown.eventID = EventTriggerType.PointerDown;
        pointerDown.callback.AddListener((e) =>
        {
            // Killing by id first stops a half-finished tween, so the down and up tweens never
            // fight over the scale.
            DOTween.Kill(this);
            transform.DOScale(new Vector3(0.9f, 0.9f, 0.9f), 0.15f).SetId(this);
            SoundController.PlaySound(SoundController.Sound.BUTTON_DOWN);
        });
        trigger.triggers.Add(pointerDown);

        var pointerUp = new EventTrigger.Entry();
        pointerUp.eventID = EventTriggerType.PointerUp;
        pointerUp.callback.AddListener((e) =>
        {
            DOTween.Kill(this);
            transform.DOScale(new Vector3(1, 1, 1), 0.15f).SetId(this);
            SoundController.PlaySound(SoundController.Sound.BUTTON_UP);
        });
        trigger.triggers.Add(pointerUp);
    }
}
