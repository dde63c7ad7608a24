/*
 * Drives one badge slot: shows or hides its highlight, sets its picture, and locks or unlocks it
 * by tinting the picture and toggling clicks.
 */
using UnityEngine;
using UnityEngine.UI;

public class BadgeSelector : MonoBehaviour
{
    public GameObject selectedIndicator;
    public Image display;

    public int badgeIndex;

    public Color disabledColor;
    public Color enabledColor;

    public Button button;

    public void Select()
    {
        selectedIndicator.SetActive(true);
    }

    public void Deselect()
    {
        selectedIndicator.SetActive(false);
    }

    public void SetSprite(Sprite sprite)
    {
        display.sprite = sprite;
    }

    /// <summary>
    /// Enable and Disable always change tint and clickability together, so a greyed slot is never
    /// clickable.
    /// </summary>
    public void Enable()
    {
        display.color = enabledColor;
        button.interactable = true;
    }

    public void Disable()
    {
        display.color = disabledColor;
        button.interactable = false;
    }

}
