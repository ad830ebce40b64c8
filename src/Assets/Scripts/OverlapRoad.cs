/*
 * Holds only an inspector-set array of sprite renderers, with no behaviour.
 */
using UnityEngine;

public class OverlapRoad : MonoBehaviour
{
    public SpriteRenderer[] overlapBounds;
}
