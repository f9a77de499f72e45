/*
 * Shows one numeric card detail and hides itself when the value equals DefaultValue. The int and
 * percent setters turn the default into an empty string, which Set(string) treats as hide; any
 * other string shows the object with that text. Text may sit on this object or on a child, so its
 * object is toggled separately.
 */
using TMPro;
using UnityEngine;

public class CardDeatailInfoDisplay : MonoBehaviour
{
    public TextMeshProUGUI Text;
    public int DefaultValue;

    /// <summary>
    /// A Text on a separate child is switched off in both cases, leaving only this object's own
    /// visuals.
    /// </summary>
    public void Set(bool show)
    {
        gameObject.SetActive(show);
        if (Text != null && Text.gameObject != gameObject)
        {
            Text.gameObject.SetActive(false);
        }
    }

    public void SetPercent(int value)
    {
        // With DefaultValue 0, a value of 15 shows "15%" and 0 hides the display.
        if (value == DefaultValue)
        {
            Set(string.Empty);
        }
        else
        {
            Set(value + "%");
        }
    }

    public void Set(int value)
    {
        if (value == DefaultValue)
        {
            Set(string.Empty);
        }
        else
        {
            Set(value.ToString());
        }
    }

    public void Set(string value)
    {
        if (value != string.Empty)
        {
            gameObject.SetActive(true);
            if (Text.gameObject != gameObject)
            {
                Text.gameObject.SetActive(true);
            }
            SetText(value);
        }
        else
        {
            gameObject.SetActive(false);
            if (Text.gameObject != gameObject)
            {
                Text.gameObject.SetActive(false);
            }
        }
    }

    private void SetText(string text)
    {
        if (Text != null && text != string.Empty)
        {
            if (Text.gameObject != gameObject)
            {
                Text.gameObject.SetActive(true);
            }
            Text.text = text;
        }
    }
}
