/*
 * Shows a bonus of one type and handles its pickup. When a level setup names this bonus's type, it
 * broadcasts an anchor position and shows itself 0.75 s later at the anchor stored in
 * FKBonusManager. Any other type parks it hidden at the origin. When the ball's target sweep
 * reports a hit, it hides again and tells the game manager which bonus was hit.
 */
using UnityEngine;

public class FKBonus : MonoBehaviour 
{
    public FKBonusManager.BonusTypes bonusType;
    public GameObject gfxMdl;

    protected FKGameManager gameManager;
    protected FKBonusManager bonusManager;

    /// <summary>
    /// Time at which the bonus should appear; -1 means no appearance is pending.
    /// </summary>
    protected float showTime = -1;

    /// <summary>
    /// Called when level has been loaded
    /// </summary>
    void OnLevelStarted ()
    {
        gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<FKGameManager>();
    }

    /// <summary>
    /// called when level has been setup
    /// </summary>
    /// <param name='_bonusType'>
    /// if bonus type is matching, place bonus
    /// </param>
    void OnSetupBonus(FKBonusManager.BonusTypes _bonusType)
    {
        if(bonusType == _bonusType)
        {
            Vector3 animatedPos = new Vector3();
            LevelRoot.Instance.gameObject.BroadcastMessage("SetBonusAnchorPos", animatedPos);
            showTime = TimeManager.Instance.MasterSource.TotalTime + 0.75f;
        }
        else
        {
            // A non-matching bonus is parked at the origin with its model hidden, and any pending
            // appearance is cancelled.
            transform.position = new Vector3(0, 0, 0);
            showTime = -1;
            gfxMdl.SetActiveRecursively(false);
        }
    }

    void OnCollision(RaycastHit hit)
    {
        gfxMdl.SetActiveRecursively(false);
        // The bonus is hidden and moved away before the game manager learns which type was hit.
        transform.position = new Vector3(0, 0, 0);
        gameManager.SendMessage("OnBonusHit", bonusType);
    }

    void FreezeAll ()
    {
        gfxMdl.SetActiveRecursively(false);
    }

	void Awake () 
    {
        bonusManager = GameObject.FindGameObjectWithTag("BonusManager").GetComponent<FKBonusManager>();
	}

	void Start () 
    {
    }
	
	void Update () 
    {
        //wait for show time
        if(showTime > 0)
        {
            // After the delay, the bonus moves to the manager's anchor and its model turns on
            // once.
            if(TimeManager.Instance.MasterSource.TotalTime > showTime)
            {
                showTime = -1;
                transform.position = bonusManager.BonusAnchorPos;
                gfxMdl.SetActiveRecursively(true);
            }
        }
	}
}
