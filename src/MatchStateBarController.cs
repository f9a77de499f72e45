using Assets.Scripts.SoccerMatchManager;
using UnityEngine;
using UnityEngine.UI;

public class MatchStateBarController : MonoBehaviour
{
    [SerializeField] MatchManager _matchManager;
    [SerializeField] Image _leftPlayerBarImage;

    [SerializeField] GameObject _leftPlayerBlinking;
    [SerializeField] GameObject _rightPlayerBlinking;
    /// <summary>
    /// Public, so an Inspector value overrides this 0.125 default.
    /// </summary>
    public float BlinkingThreshold = 0.125f;

    private void Update()
    {

    }
}
