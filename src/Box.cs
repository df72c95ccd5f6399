/*
 * Breaks a box tile a tenth of a second after Break: spawns the box explosion, plays the crash
 * sound, then destroys the tile.
 */
using UnityEngine;

public class Box : Tile
{
	public void Break () {
        Timer.Schedule(this, .1f, () => 
        {
            Instantiate(MonoUtils.instance.boxExplosion, transform.position, Quaternion.identity);
            Sound.instance.Play(Sound.Others.BoxCrash);
            Destroy();                
        });		
	}
}
