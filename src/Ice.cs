/*
 * Ice tile with layered strength. A tenth of a second after each Break, iceType steps down from 2
 * to 1 to 0, swapping the sprite; a tile already at 0 is destroyed. Every Break plays the ice
 * explosion and sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class Ice : Tile
{
    public int iceType;
    public Sprite[] iceSprites;
    public Image image;

    public void SetType(int type){
        this.iceType = type;
        // type indexes iceSprites directly, so it must lie within that array.
        image.sprite = iceSprites[type];
    }

    public void Break(){
        Timer.Schedule(this, .1f, () =>
        {
            if (iceType == 2)
                SetType(1);
            else if (iceType == 1)
                SetType(0);
            else
                Destroy();

            Instantiate(MonoUtils.instance.iceExplosion, transform.position, Quaternion.identity);
            Sound.instance.Play(Sound.Others.IceCrash);
        });
    }
}
