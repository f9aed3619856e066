/*
 * Stores a line's timestamp and tints its material, fading the color toward transparent by the
 * given opacity.
 */
using UnityEngine;

namespace RhythmTool.Examples
{

public class Line : MonoBehaviour
{
    public float timestamp { get; private set; }

    public void Init(Color color, float opacity, float timestamp)
    {
        this.timestamp = timestamp;

        var meshRenderer = GetComponent<MeshRenderer>();

        // An opacity of 0.5 halves every channel, alpha included.
        color = Color.Lerp(Color.clear, color, opacity);

        meshRenderer.material.SetColor("_Color", color);
    }
}

}
