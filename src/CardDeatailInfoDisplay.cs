/*
 * Shows a detail value as text, and hides the whole display when the value equals DefaultValue or
 * the string is empty. Example: with DefaultValue 0, Set(0) hides it and SetPercent(15) shows 15%.
 */
using TMPro;
using UnityEngine;

public class CardDeatailInfoDisplay : MonoBehaviour
{
    public TextMeshProUGUI Text;
    public int DefaultValue;

    /// <summary>
    /// Always hides a separate text object, so Set(true) shows the display without its text.
    /// </summary>
    public void Set(bool show)
    {
        gameObject.SetActive(show);
        if(Text != null && Text.gameObject != gameObject)
        {
            Text.gameObject.SetActive(false);
        }
    }

    public void SetPercent(int value)
    {
        if(value == DefaultValue)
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
        if(value == DefaultValue)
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
        if(value != string.Empty)
        {
            gameObject.SetActive(true);
            // The text object is toggled on its own only when it is a different object; otherwise
            // activating the display already covers it.
            if(Text.gameObject != gameObject)
            {
                Text.gameObject.SetActive(true);
            }
            SetText(value);
        }
        else
        {
            gameObject.SetActive(false);
            if(Text.gameObject != gameObject)
            {
                Text.gameObject.SetActive(false);
            }
        }
    }

    private void SetText(string text)
    {
        if(Text != null && text != string.Empty)
        {
            if(Text.gameObject != gameObject)
            {
                Text.gameObject.SetActive(true);
            }
            Text.text = text;
        }
    }
}
