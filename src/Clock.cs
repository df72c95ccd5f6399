/*
 * Flies a clock to a timer with iTween. On arrival it adds 20 seconds to the timer, restarts it,
 * reports itself through onMoveComplete, and is removed half a second later.
 */
using UnityEngine;
using System;

public class Clock : MonoBehaviour
{
    private TimerText timer;

    public System.Action<Clock> onMoveComplete;

    public bool isFlying;

    public void Move2Timer(TimerText timer){
        this.timer = timer;

        isFlying = true;
        iTween.MoveTo(gameObject, iTween.Hash("position", timer.transform.position, "speed", 5,
           "oncomplete", "OnMoveComplete"));
    }

    private void OnMoveComplete(){
        isFlying = false;
        timer.AddTime(20);
        timer.Run();
        Destroy(gameObject, .5f);
        onMoveComplete.Invoke(this);
    }    
}
