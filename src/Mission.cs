/*
 * Tracks progress toward one level goal. Setting Current shows the remaining count in text. Once
 * Current reaches missionTarget, the mission is marked complete, the check is shown, the counter
 * is hidden, and onMissionComplete is raised.
 */
using UnityEngine;
using UnityEngine.UI;

public class Mission
{
    public Type missionType;
    public int missionTarget;

    public Text text;
    public GameObject completeCheck;

    private int current;
    

    public System.Action<Mission> onMissionComplete;

    public bool isCompleted;
    public int itemID;
    public Vector3 imagePosition; //position of image of Mission
    public int numDistribution;//so luong tile se phan bo

    public int Current
    {
        get
        {
            return current;
        }
        set
        {
            current = value;
            // Shows what is left; for example, target 10 and current 7 displays 3. At or past the
            // target, the text is hidden instead.
            if (missionTarget > current)
                text.text = (missionTarget - current).ToString();                                       

            if (current >= missionTarget){
               
                isCompleted = true;
                if(completeCheck != null)
                    completeCheck.SetActive(true);
                text.gameObject.SetActive(false);
                // Runs on every set at or past the target, so the callback can fire more than
                // once, and invoking it when unassigned throws.
                onMissionComplete.Invoke(this);
            }
        }
    }

    

    public enum Type
    {
        Backplane,
        Lucky,
        Ring,
        Star
    }

}
