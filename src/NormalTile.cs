/*
 * Sets a normal tile's type, sprite and image size from one index, so sprites and sizes must
 * follow TileType order.
 */
using UnityEngine;
using UnityEngine.UI;

public class NormalTile : Tile
{
    public Image image;
    public RectTransform imageTransform;
    public Sprite[] sprites;
    public Vector2[] sizes;

    public void SetType(int type){
        this.type = (TileType)type;
        image.sprite = sprites[type];
        imageTransform.sizeDelta = sizes[type];
    }
}
