/*
 * Keeps this object's renderer at the ball's x and z, just above the ground, hidden during setup
 * and first-shot preparation and shown again once a shot is taken.
 */
using UnityEngine;

public class BallShadow : MonoBehaviour
{
    void OnPrepareFirstShot() 
    {
        renderer.enabled = false;
    }

    void FirstBallReady()
    {

    }

    void OnShoot() 
    {
        renderer.enabled = true;
    }
	
    void OnSetup () 
    {
        renderer.enabled = false;
    }

    GameObject ball;	
    void Awake ()
    {
        ball = GameObject.FindGameObjectWithTag("Ball");
    }
	
    void Update ()
    {
        transform.position = new Vector3(ball.transform.position.x, 0.005f, ball.transform.position.z);
    }
}
