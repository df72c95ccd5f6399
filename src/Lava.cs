/*
 * Lava tile type with no behaviour beyond the base Tile.
 */
using UnityEngine;

public class Lava : Tile
{
    
}
