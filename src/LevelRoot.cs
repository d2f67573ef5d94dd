using UnityEngine;

/// <summary>
/// The root object of a level; messages for the whole level are broadcast from it.
/// </summary>
public class LevelRoot : MonoBehaviour
{
    public static LevelRoot Instance;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Called when a level has loaded, so this root becomes the Instance again.
    /// </summary>
    public void Initialize()
    {
        Instance = this;
    }
}
