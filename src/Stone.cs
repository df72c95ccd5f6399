/*
 * Breaks a stone tile after a tenth of a second: spawns the stone explosion, plays its crash
 * sound, then destroys the tile.
 */
using UnityEngine;

public class Stone : Tile
{
    public int stoneType;

	public void Break () {
        Timer.Schedule(this, .1f, () =>
        {
            Instantiate(MonoUtils.instance.stoneExplosion, transform.position, Quaternion.identity);
            Sound.instance.Play(Sound.Others.StoneCrash);
            Destroy();
        });
        
	}
}
