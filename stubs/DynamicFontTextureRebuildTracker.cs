// Stand-in for the renderer's font-texture rebuild fix: the stand-in engine has no renderer.
using UnityEngine;

public class DynamicFontTextureRebuildTracker : MonoBehaviour
{
}
