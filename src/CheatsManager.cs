/*
 * Keys 1 and 2 set the master time source's multiplier to 0.1 or back to 1.0, polled every frame,
 * while key 3 and the GUI and level hooks do nothing.
 */
using UnityEngine;

public class CheatsManager : MonoBehaviour
{
    void OnGUI()
    {
    }
    
    void OnLevelStarted_Managers ()
    {

    }
    
    /// <summary>
    /// Called by Update every frame.
    /// </summary>
    void HandleCheats()
    {
        if(Input.GetKeyDown("1"))
        {
            TimeManager.Instance.MasterSource.TimeMultiplier = 0.1f;
        }

        if (Input.GetKeyDown("2"))
        {
            TimeManager.Instance.MasterSource.TimeMultiplier = 1.0f;
        }
        if (Input.GetKeyDown("3"))
        {
        }
    }
    
    void Update () 
    {
        HandleCheats();
    }
}
