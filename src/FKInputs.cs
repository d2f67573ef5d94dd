/*
 * Reads aiming and kick-power input, but only while the game manager is in PrepareShot. The
 * horizontal axis turns the aim angle, kept between -16 and 16. Holding space charges power that
 * rises faster over time, bounces back from the top and loops. Releasing space sends
 * OnKickRequest, and FKGameManager.OnShoot reads ShootCharge to set kick power.
 */
using UnityEngine;



public class FKInputs : MonoBehaviour {
	protected float horizontalInput;
	protected float currentShootAngle;
	protected float shootCharge;
	protected float shootChargeSpeed;
	protected float shootChargeAcc = 2.5f;
	protected float baseChargeSpeed = 0.68f;
	protected float maxChargeSpeed = 2f;
	protected float shootSign = 1f;
	protected bool charging;
	protected GameObject managers;
	
	
	protected FKGameManager gameManager;
	
	public float HorizontalInput{
		get{
			return horizontalInput;
		}
	}
	
	
	public float CurrentShootAngle{
		get{
			return currentShootAngle;
		}
		set{
			currentShootAngle = value;
		}
	}
	
	public bool IsCharging{
		get{
			return charging;
		}	
	}
	/// <summary>
	/// The raw charge can briefly reach 1.2, so the clamp reports anything from 1 to 1.2 as full
	/// power.
	/// </summary>
	public float ShootCharge{
		get{
			return Mathf.Clamp01(shootCharge);
		}
	}
	

	
	/// <summary>
	/// A repeat shot keeps the player's previous aim, and every shot restarts the charge cycle
	/// upward.
	/// </summary>
	private void OnSetup(FKLevelsManager.LevelSetup levelSetup)
	{
		if(!gameManager.IsRepeatShot){
			currentShootAngle = levelSetup.StartShootAngle;
		}
		shootChargeSpeed = baseChargeSpeed;
		shootSign = 1f;
	}
	
	private void Awake(){
		managers = GameObject.Find("Managers");
		
		gameManager = managers.GetComponentInChildren<FKGameManager>();
	}
	
	private void Start(){
		shootChargeSpeed = baseChargeSpeed;
	}
	
	private void Update () {
		if(TimeManager.Instance.MasterSource.IsPaused){
			return;
		}
		
		bool enableInput = gameManager.GameState == FKGameManager.GameStates.PrepareShot;
		bool enableShootInput = enableInput;
		float deltaTime = TimeManager.Instance.MasterSource.DeltaTime;
		if(gameManager.GameState == FKGameManager.GameStates.WaitStart)
		{
			return;
		}
		
		if(enableInput){
			horizontalInput = Input.GetAxis("Horizontal");
			// A full axis input turns the aim by 37.5 degrees per second.
			currentShootAngle = currentShootAngle + horizontalInput * deltaTime * 37.5f;
			currentShootAngle = Mathf.Clamp(currentShootAngle, -16, 16);
		}
		else{
			charging = false;
		}
		
		if(Input.GetKeyDown("space") && enableShootInput){
			shootCharge = 0f;
			charging = true;
		}
		// Rising speed starts at 0.68 and grows by 2.5 per second. Past 1.2 the charge drops to 1
		// and falls at speed -2, which eases toward -1.2. Below 0 it starts rising again from
		// 0.68.
		if(charging){
			if(shootChargeSpeed > 0f){
				shootChargeSpeed = shootChargeSpeed + shootChargeAcc * deltaTime;
			}
			else {
				shootChargeSpeed = shootChargeSpeed + shootChargeAcc * deltaTime;
				shootChargeSpeed = Mathf.Clamp(shootChargeSpeed, -maxChargeSpeed, -1.2f);
			}
			shootCharge = shootCharge + deltaTime * shootChargeSpeed;
			if(shootCharge > 1.2f && shootSign > 0f){
				shootCharge = 1f;
				shootSign = -1f;
				shootChargeSpeed = -maxChargeSpeed;
			}
			if(shootCharge < 0f && shootSign < 0f){
				Debug.Log("BOTTOM REACHED");
				shootSign = 1f;
				shootCharge = 0f;
				shootChargeSpeed = baseChargeSpeed;
			}
			
			managers.BroadcastMessage("OnPowerCharging", shootCharge, SendMessageOptions.DontRequireReceiver);
		}
		if(Input.GetKeyUp("space") && enableShootInput && charging){
			gameManager.SendMessage("OnKickRequest");
			charging = false;
		}
	}
}
