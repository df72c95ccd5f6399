/*
 * Knocks a backplane tile off the board. Remove turns physics on and pushes the tile up and to a
 * random side, then marks it flying so FixedUpdate spins it toward that side. The tile is
 * destroyed five seconds after Remove.
 */
using UnityEngine;

public class Backplane : Tile
{
    public int backplaneType;

    private BStatus bStatus;
    private float beginFlyingTime;
    private int direct;

	public void Remove () {
        Rigidbody2D rigidBody = GetComponent<Rigidbody2D>();
        rigidBody.isKinematic = false;

        float xDirect = CUtils.GetRandom(Random.Range(-5f, -3f), Random.Range(3f, 5f));
        float yDirect = Random.Range(2, 10);
        

        Vector3 randomDirectionForce = new Vector3(xDirect, yDirect);
        // Normalizing keeps only the direction, so the push strength is always 150 to 199, because
        // the integer Random.Range excludes 200.
        randomDirectionForce = randomDirectionForce.normalized * Random.Range(150, 200);
        rigidBody.AddForce(randomDirectionForce);

        bStatus = BStatus.Flying;
        beginFlyingTime = Time.time;
        direct = xDirect > 0 ? 1 : -1;
        Timer.Schedule(this, 5f, () => { Destroy(); });
	}
    
    private void FixedUpdate()
    {
        if (bStatus == BStatus.Flying)
        {
            // The angle grows 150 degrees per second from launch; a rightward push gives negative
            // angles, which spin the tile clockwise.
            transform.rotation = Quaternion.Euler(0, 0, (Time.time - beginFlyingTime) * -direct * 150);
        }
    }

    private enum BStatus
    {
        Normal,
        Flying
    }
}
