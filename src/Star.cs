/*
 * Star tile that flies to a header position with iTween at speed 8 and destroys itself when the
 * move completes.
 */
using UnityEngine;

public class Star : Tile
{
    public int starType;

    public void MoveToHeader(Vector3 position)
    {
        iTween.MoveTo(gameObject, iTween.Hash("position", position, "speed", 8,
           "oncomplete", "OnMoveToHeaderComplete"));
    }


    private void OnMoveToHeaderComplete()
    {
        Destroy();
    }

   
}
