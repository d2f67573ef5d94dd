/*
 * Holds the bonus type list and the shared anchor position that shown bonuses move to.
 */
using UnityEngine;

public class FKBonusManager : MonoBehaviour 
{    
    public enum BonusTypes
    {
        Time, 
        Ball, 
        Money, 
        None
    }

    protected Vector3 bonusAnchorPos;

    public Vector3 BonusAnchorPos
    {
        get { return bonusAnchorPos; }
        set { bonusAnchorPos = value; }
    }    
}
