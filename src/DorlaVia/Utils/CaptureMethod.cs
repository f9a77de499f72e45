/*
 * Two capture modes: reading pixels back, or rendering into a texture.
 */
using UnityEngine;

namespace DorlaVia.Utils

{
    public enum CaptureMethod
    {
        ReadPixels,
        RenderToTex
    }
}
