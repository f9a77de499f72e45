/*
 * Moves the camera toward the winning player over WinAnimLen seconds, interpolating orthographic
 * size, Z rotation and position together. The camera's Animator is switched off first. For the
 * right-hand player the X offset and rotation are mirrored by negating the stored fields.
 * ResetCamera puts the camera back to a fixed pose and restores the offsets captured in Start, so
 * it must run between wins for the mirroring to stay correct.
 */
using Assets.Scripts.Objects.Player;
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Objects
{
public class CameraAnimator : MonoBehaviour
{
    public bool Reversed;

    public PlayerController Player1;
    public PlayerController Player2;

    [Space]
    public float WinAnimLen = 2f;
    public float WinAnimCamEndSize = 1.7f;
    public float WinAnimXOffset = 1.5f;
    public float WinAnimYOffset = 0.8f;
    public float WinAnimZRotation;

    public Camera MainCamera;
    public Animator CamAnimator;

    /// <summary>
    /// Copies taken in Start, which ResetCamera restores after StartWinAnim has negated the public
    /// fields.
    /// </summary>
    private float _defaultXOffset;
    private float _defaultZRotation;

    private void Start()
    {
        _defaultXOffset = WinAnimXOffset;
        _defaultZRotation = WinAnimZRotation;
    }

    public void StartWinAnim(bool rightPlayer)
    {
        Reversed = rightPlayer;

        if (CamAnimator != null)
            CamAnimator.enabled = false;

        if (MainCamera != null)
        {
            var player = Reversed ? Player2 : Player1;

            // Negates the stored fields themselves: two right-player wins without ResetCamera turn
            // 1.5 into -1.5 and then back into 1.5.
            WinAnimXOffset = Reversed ? -WinAnimXOffset : WinAnimXOffset;
            WinAnimZRotation = Reversed ? -WinAnimZRotation : WinAnimZRotation;

            StartCoroutine(ShowWinAnim(player));
        }
    }

    public void ResetCamera()
    {
        // Fixed reset pose: size 4, no rotation, position (0, 0, -10).
        if (MainCamera != null) MainCamera.orthographicSize = 4;
        if (MainCamera != null)
        {
            MainCamera.transform.rotation = Quaternion.identity;
            MainCamera.transform.position = new Vector3(0, 0, -10);
        }


        WinAnimXOffset = _defaultXOffset;
        WinAnimZRotation = _defaultZRotation;
    }

    private IEnumerator ShowWinAnim(PlayerController player)
    {
        var elapsedTime = 0f;
        var startCamSize = MainCamera.orthographicSize;
        var startRotation = MainCamera.transform.rotation;
        var rotationTarget = Quaternion.Euler(0f, 0f, WinAnimZRotation);

        var startPosition = MainCamera.transform.position;
        while (elapsedTime < WinAnimLen)
        {
            // Recomputed each frame so the camera follows a player who is still moving; Z stays at
            // the starting depth.
            var target = new Vector3(player.transform.position.x + WinAnimXOffset, player.transform.position.y + WinAnimYOffset, startPosition.z);
            // Each value is interpolated from its starting value, so the motion is linear. The
            // loop exits before portion reaches 1, and a WinAnimLen of 0 or less never moves the
            // camera.
            var portion = elapsedTime / WinAnimLen;
            MainCamera.orthographicSize = Mathf.Lerp(startCamSize, WinAnimCamEndSize, portion);
            MainCamera.transform.rotation = Quaternion.Lerp(startRotation, rotationTarget, portion);
            MainCamera.transform.position = Vector3.Lerp(startPosition, target, portion);
            elapsedTime += Time.deltaTime;
            yield return null;
        }
    }
}
}
