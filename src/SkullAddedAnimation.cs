/*
 * Shows a "+N" label for added points and stores a callback, which AfterSkullAdded later runs so
 * the caller can continue.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;


public class SkullAddedAnimation : MonoBehaviour
{
    public delegate void SkullAdded();

    public TextMeshProUGUI AddedSkull;
    SkullAdded returnAfterAnimation;
    
    public void AddSkull(int addedSkull,SkullAdded skullAddedCallbakc)
    {
        gameObject.SetActive(true);
        AddedSkull.text = "+"+addedSkull;
        returnAfterAnimation = skullAddedCallbakc;
    }

    /// <summary>
    /// Does nothing if AddSkull was never called. The callback is kept after running, so each
    /// further call runs it again.
    /// </summary>
    public void AfterSkullAdded()
    {
        if (returnAfterAnimation != null)
        {
            returnAfterAnimation();
        }
    }
}
