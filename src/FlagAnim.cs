/*
 * Turns and places a flag by wind direction and sets its animation clip and speed by wind
 * strength. Awake caches the Animation and resets the three clips to speed 1, OnSetup chooses
 * side, clip and speed, and FreezeAll leaves the flag on a slow mid clip.
 */
using UnityEngine;

public class FlagAnim : MonoBehaviour {

	protected Animation flagAnim;

	private void FreezeAll() {
		flagAnim.Play ("flag_mid");
		flagAnim["flag_mid"].speed = 0.4f;
	}

	private void OnSetup(FKLevelsManager.LevelSetup levelSetup) {

		bool facingLeft = true;
		// A WindDirection of 3 or less faces the flag right; higher values face it left.
		if (levelSetup.WindDirection <= 3) {
			facingLeft = false;
		}


		if (facingLeft) {
			transform.rotation = new Quaternion(0, 180, 0, 0);
			// The sign of the current z picks which of two pole positions to use.
			if (transform.localPosition.z < 0){
				transform.localPosition = new Vector3(-0.3144f, 10.95922f, -3.2838f);
			}else{
				transform.localPosition = new Vector3(-0.3448372f, 10.95922f, 3.063304f);
			}
		} else {
			transform.rotation = new Quaternion(0, 0, 0, 0);
			if (transform.localPosition.z < 0){
				transform.localPosition = new Vector3(0.2951241f, 10.95922f, -3.08f);
			}else{
				transform.localPosition = new Vector3(0.2951241f, 10.95922f, 3.298562f);
			}
		}
		
		
		float windSpeed = levelSetup.WindSpeed;
		
		int lowSpeedMax = 4;
		int normalSpeedMin = lowSpeedMax;
		int normalSpeedMax = 8;
		int highSpeedMin = normalSpeedMax;
		
		// Speeds up to 4 use the slow clip, up to 8 the mid clip, and above 8 the fast clip. A
		// wind of 6 gives mid at 0.4 + 2*0.5 = 1.4, plus up to 0.15 random.
		if (windSpeed <= lowSpeedMax){
			flagAnim.Play ("flag_slow");
			flagAnim["flag_slow"].speed = 0.9f + windSpeed * 0.5f;
		}else if (levelSetup.WindSpeed <= normalSpeedMax){
			flagAnim.Play ("flag_mid");
			flagAnim["flag_mid"].speed = 0.4f + (windSpeed - normalSpeedMin) * 0.5f + UnityEngine.Random.Range(0.0f, 0.15f);
		}else{ 
			flagAnim.Play ("flag_fast");
			flagAnim["flag_fast"].speed = 0.4f + (windSpeed - highSpeedMin) * 0.5f + UnityEngine.Random.Range(0.0f, 0.15f);
		}
	}
	
	private void Awake() {
		flagAnim = transform.GetComponent<Animation>();
		
		flagAnim["flag_fast"].speed = 1;
		flagAnim["flag_mid"].speed	= 1;
		flagAnim["flag_slow"].speed = 1;
	}
}
