/*
 * Base grid tile that moves by queued iTween moves and then bounces in place. MoveTo starts a move
 * at once when the tile is idle, otherwise it queues the move. Each finished move starts the next
 * queued one. After the last move, the tile enters PingPong, where Update runs a damped sine
 * bounce around its resting spot, then returns to Normal and raises onMoveComplete. Destroy marks
 * the tile Destroyed before removing it, and Unlock strips its lock cover.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class Tile : MonoBehaviour
{

    /// <summary>
    /// MIN_DEGREE is -4π, so one bounce covers two full sine cycles; MAX_DISTANCE is the starting
    /// amplitude.
    /// </summary>
    private const float MAX_DISTANCE = 3.5f, MIN_DEGREE = -12.566371f;

    public TileType type;
    public Vector2 position;
    public Status status;
   
    [HideInInspector]
    public bool hasThunder, hasClock, hasFire, hasLock;
    [HideInInspector]
    public GameObject lockCover;

    private float degree;
    private Queue<MoveAction> queueAction = new Queue<MoveAction>();
    private Vector3 endPosition;
    private float distance = MAX_DISTANCE;

    public System.Action<Tile> onMoveComplete;

    // Update is called once per frame
    void Update()
    {
        if (status == Status.PingPong)
        {
            // At 60 radians per second, the angle reaches -4π after about 0.21 seconds, while the
            // amplitude falls by 2.5 per second, from 3.5 to about 3.0.
            degree -= Time.deltaTime * 60;
            if (degree < MIN_DEGREE)
                degree = MIN_DEGREE;

            distance -= Time.deltaTime * 2.5f;
            if (distance < 0)
                distance = 0;

            // Moves only the local y, relative to where the last move ended; the sine of a
            // negative angle makes the first half-cycle dip downward.
            float height = distance * Mathf.Sin(degree);
            transform.SetLocalY(endPosition.y + height);

            
            // The clamp above makes this exact comparison reachable; resetting degree and distance
            // readies the next bounce.
            if (degree == MIN_DEGREE)
            {
                degree = 0;
                distance = MAX_DISTANCE;

                status = Status.Normal;                

                if (onMoveComplete != null)
                    onMoveComplete.Invoke(this);
            }
        }
    }

    public void MoveTo(Vector3 moveTo, float speed, float delay){
        MoveAction action = new MoveAction();
        action.moveTo = moveTo;
        action.speed = speed;
        action.delay = delay;
        
        // PingPong counts as moving, so a move requested during a bounce goes into the queue
        // instead of starting.
        if (!IsMoving())
            Move(action);
        else
            queueAction.Enqueue(action);
    }    

    public void Move(MoveAction action)
    {
        status = Status.Moving;
        // iTween calls OnMoveComplete on this object by message name when the move finishes.
        iTween.MoveTo(gameObject, iTween.Hash("position", action.moveTo, "speed", action.speed, "delay", action.delay, "easetype", iTween.EaseType.easeInOutQuad,
            "oncomplete", "OnMoveComplete"));
    }

    protected virtual void OnMoveComplete()
    {
        if (queueAction.Count == 0) {
            status = Status.PingPong;

            // Records the landing spot that the bounce in Update oscillates around.
            endPosition = transform.localPosition;
            
        }
        else{
            MoveAction action = queueAction.Dequeue();
            Move(action);
        }

    }

    public bool IsMoving()
    {
        return status == Status.Moving 
            || status == Status.PingPong;

    }

    public void Destroy()
    {
        // Unity removes the object after the current frame, so the Destroyed status lets code
        // still holding the tile tell that it is gone.
        status = Status.Destroyed;
        Destroy(gameObject);
    }

    public void Unlock(){
        // The hasLock check makes every call after the first do nothing.
        if(hasLock){
            hasLock = false;
            Instantiate(MonoUtils.instance.ropeExplosition, transform.position, Quaternion.identity);
            Sound.instance.Play(Sound.Others.Unlock);
            Destroy(lockCover);
        }
    }

    public enum Status
    {
        Normal,
        Moving,
        PingPong,
        WillBeDestroyed,
        Destroyed,
    }

    //must sync with TileGeneratoe
    public enum TileType
    {
        /// <summary>
        /// These values also index MonoUtils explosions and the sprite arrays of tile subclasses,
        /// so reordering them shifts those lookups.
        /// </summary>
        Normal1 = 0,
        Normal2 = 1,
        Normal3 = 2,
        Normal4 = 3,
        Normal5 = 4,
        Normal6 = 5,
        Normal7 = 6,
        Hole = 7,
        Stone = 8,
        Backplane = 9,
        Star = 10,
        Lava = 11,
        Ice = 12,
        Box =13,

    }

    /// <summary>
    /// One queued move request: target position, iTween speed and start delay.
    /// </summary>
    public class MoveAction
    {
        public Vector3 moveTo;
        public float speed;
        public float delay;
    }
}
