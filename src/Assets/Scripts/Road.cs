/*
 * Holds inspector-set data for one road piece: its ID, follow-on road IDs in three groups, next
 * position and direction, colliders, sprites, item spots and previous road.
 */
using UnityEngine;

public class Road : MonoBehaviour
{
    public int roadID;
    public int[] nextLevel0Roads;
    public int[] nextLevel1Roads;
    public int[] nextNormalRoads;
    public Transform nextPosTransform;
    public int nextDirection;
    public OverRoad roadOver;
    public BoxCollider2D boundCollider;
    public SpriteRenderer[] boundObjects;
    public Road previousRoad;

    public SpriteRenderer roadSpriteRenderer;
    public SpriteRenderer[] roadSpriteRenderers2;

    public Transform[] gemPoses;
    public Gem theGem;

    public Shield theShield;

    public Transform[] obstaclePos;

    public Collider2D[] allColliders;

    public NoRegretPlacement noRegret;
}
