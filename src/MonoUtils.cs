/*
 * Scene-wide holder of prefabs, sprites and effects. Tiles and other code reach it through the
 * static instance, which is set in Awake, so it must wake before any caller uses it.
 */
using UnityEngine;

public class MonoUtils : MonoBehaviour
{
    public NormalTile tileNormal;
    public GameObject[] corners;
    public Backplane[] backplanes;
    public Stone[] stones;
    public Ice ice;
    public Star[] stars;
    public Lava lava;
    public Thunder tileThunder;
    public Tile tileFire;
    public Clock clock;
    public Box box;
    public GameObject thunderLightning, fireOnGem, manaFlash, lockCover;
    public CScore score;
    public Sprite[] fireSprites;

    public Tile tileHole;
    public GameObject tileBG;

    public GameObject borderPrefab;
    public GameObject lightning;
    public GameObject bonusMove;
    public GameObject[] explosions;
    public GameObject normalExplosion;
    public GameObject boxExplosion;
    public GameObject stoneExplosion;
    public GameObject iceExplosion;
    public GameObject ropeExplosition;

    public static MonoUtils instance;

    private void Awake()
    {
        instance = this;
    }

    public GameObject GetExplosion(Tile.TileType type)
    {
        // Explosions are indexed by TileType value, so the array order must follow the enum. For
        // example, Stone (8) uses explosions[8] when the array has more than 8 entries, otherwise
        // normalExplosion.
        int index = (int)type;

        if (index < explosions.Length)
            return explosions[index];


        return normalExplosion;
    }
}
