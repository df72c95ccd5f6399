/*
 * Thunder tile. On Start it picks a horizontal or vertical sprite for its colour. When it
 * explodes, it stretches one lightning effect across the tiles from begin to end.
 */
using UnityEngine;
using UnityEngine.UI;

public class Thunder : Tile
{
    public Image image;

    public bool isHorizontal;
    public Sprite[] horizontalSprites;
    public Sprite[] verticalSprites;

    // Use this for initialization
    public void Start()
    {
        hasThunder = true;
        // type indexes both sprite arrays, so they must follow TileType order.
        image.sprite = isHorizontal ? horizontalSprites[(int)type] : verticalSprites[(int)type];
    }


    public void Explode(Tile begin, Tile end)
    {
        Vector3 effectPosition = (end.transform.position + begin.transform.position) / 2;
        GameObject thunderLightning = Instantiate(MonoUtils.instance.thunderLightning, effectPosition, Quaternion.identity);
        thunderLightning.transform.SetParent(TileRegion.instance.transform);
        thunderLightning.transform.localScale = new Vector3(1.2f, 0.7f, 0);
        // Vertical thunder turns the effect 90 degrees so its stretched x axis runs along the
        // column.
        thunderLightning.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, isHorizontal ? 0 : 90));
        float length = (int)(end.position - begin.position).magnitude + 1;
        // Scales against a full row of 8. For example, begin (0,3) to end (7,3) gives length 8 and
        // keeps x at 1.2, while a span of 4 tiles gives 0.6.
        thunderLightning.transform.SetLocalScaleX(thunderLightning.transform.localScale.x * length / 8);

        //Ma tran so 8x8
    }
}
