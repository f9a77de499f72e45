/*
 * Extends the detail display with alternative objects, exactly one of which is shown next to the
 * value. Each setter clamps the index into the array (index 7 with three objects becomes 2), shows
 * that object and hides the rest, and writes the value only when the chosen slot is filled. With
 * an empty array nothing changes.
 */
using UnityEngine;

public class CardDeatailInfoDisplaySwitchObject : CardDeatailInfoDisplay
{
    public GameObject[] ObjectToSwitch;

    public void Set(int value, int objectIndex)
    {
        if(ObjectToSwitch.Length > 0)
        {
            objectIndex = Mathf.Clamp(objectIndex, 0, ObjectToSwitch.Length - 1);
            bool showOrHide = SetObjectActive(objectIndex);
            if(showOrHide)
            {
                Set(value);
            }
        }
    }   
    
    public void SetPercent(int value, int objectIndex)
    {
        if(ObjectToSwitch.Length > 0)
        {
            objectIndex = Mathf.Clamp(objectIndex, 0, ObjectToSwitch.Length - 1);
            bool showOrHide = SetObjectActive(objectIndex);
            if(showOrHide)
            {
                SetPercent(value);
            }
        }
    }
    
    public void SetPercent(string value, int objectIndex)
    {
        if(ObjectToSwitch.Length > 0)
        {
            objectIndex = Mathf.Clamp(objectIndex, 0, ObjectToSwitch.Length - 1);
            bool showOrHide = SetObjectActive(objectIndex);
            if(showOrHide)
            {
                // Passes the string to Set unchanged, so any percent sign must come from the
                // caller.
                Set(value);
            }
        }
    }

    /// <summary>
    /// The index must already be in range. An empty slot hides the display and all objects and
    /// returns false, so callers skip the value.
    /// </summary>
    public bool SetObjectActive(int objectIndex)
    {
        if(ObjectToSwitch[objectIndex] == null)
        {
            gameObject.SetActive(false);
            for(int i = 0; i < ObjectToSwitch.Length; i++)
            {
                if(ObjectToSwitch[i] != null)
                    ObjectToSwitch[i].gameObject.SetActive(false);
            }
            return false;
        }
        else
        {
            gameObject.SetActive(true);
            for(int i = 0; i < ObjectToSwitch.Length; i++)
            {
                if(ObjectToSwitch[i] != null)
                {
                    if(i != objectIndex)
                        ObjectToSwitch[i].gameObject.SetActive(false);
                    else
                        ObjectToSwitch[i].gameObject.SetActive(true);
                }
            }
            return true;
        }
    }
}
