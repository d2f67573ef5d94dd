/*
 * Positions the group that holds the kicker and holder. On setup it moves to the level's start
 * point and turns toward the door on the horizontal plane. It also shows or hides the fake ball in
 * response to the holder's prepare broadcasts and to OnReset.
 */
using UnityEngine;

public class PlayersManager : MonoBehaviour
{
	protected GameObject door;
	public GameObject kicker;
	public GameObject holder;
	public GameObject fakeBall;
	
	void OnSetup(FKLevelsManager.LevelSetup levelSetup)
	{
		transform.position = levelSetup.StartPosition;
		gameObject.transform.LookAt(door.transform.position);

		// Setting y to 0 keeps the rotation a pure turn around the vertical axis, and it replaces
		// the LookAt result above.
		Vector3  relativePos = door.transform.position - transform.position;
		relativePos.y = 0;
		Quaternion rotation = Quaternion.LookRotation(relativePos);
		
		transform.rotation = rotation;
	}
	
	protected void FirstBallReady()
	{
		HideFakeBall();
	}
	
	protected void OnReset()
	{
		ShowFakeBall();
	}
	
	protected void OnShoot()
	{
	}
	
	
	protected void HideFakeBall()
	{
		fakeBall.renderer.enabled = false;
	}
	
	protected void ShowFakeBall()
	{
		fakeBall.renderer.enabled = true;
	}
	
	protected void OnShootDirChanged(Vector3 newShootDir)
	{
		// Unlike OnSetup, this rotation uses the direction as given, so any vertical component
		// tilts the group.
		Quaternion rotation = Quaternion.LookRotation(newShootDir);
		
		gameObject.transform.rotation = rotation;
	}

	
	protected void FreezeAll()
	{
		Debug.Log("********************* freeze players");
		transform.position = new Vector3(0.0f, -10.0f, 0.0f);	
	}
	
	// Use this for initialization
	void Awake()
	{
		// door is looked up here, so it is set before OnSetup uses it.
		door = GameObject.FindGameObjectWithTag("Door");
	}
	
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
	}
}
