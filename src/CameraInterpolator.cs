/*
 * Each LateUpdate, blends the camera from a stored start pose toward wherever other code left it,
 * after StartInterpolation arms the blend; a negative lerpTime means idle.
 */
using UnityEngine;

public class CameraInterpolator : MonoBehaviour
{
    void LateUpdate()
    {
        Vector3 newPos = gameObject.transform.position;
        // The 0.5 to 100 height clamp runs every frame, even when no blend is active.
        newPos.y = Mathf.Clamp(newPos.y, 0.5f, 100);
        gameObject.transform.position = newPos;

        if (lerpTime < 0)
            return;
        
        float factor = TimeManager.Instance.MasterSource.DeltaTime;
        lerpTime = lerpTime + factor * interpSpeed;
        lerpTime = Mathf.Clamp(lerpTime, 0f, 1f);

        // The weight grows by dt*interpSpeed, so the blend completes in 1/interpSpeed seconds; for
        // example, speed 2 finishes in 0.5 s.
        transform.rotation = Quaternion.Lerp(startRotation, transform.rotation, lerpTime);
        transform.position = Vector3.Lerp(startPosition ,transform.position, lerpTime);
        
        if (lerpTime >= 1f)
            lerpTime = -1f;
    }
    
    public void StartInterpolation(Vector3 _startPosition, Quaternion _startRotation, float _interpSpeed)
    {
        startPosition = _startPosition;
        startRotation = _startRotation;
        lerpTime = 0.00f;
        interpSpeed = _interpSpeed;
    }
    
    void ResetRace()
    {
        lerpTime = -1f;
    }

    void OnReset()
    {
        lerpTime = -1f;
    }
    
    Vector3 startPosition;
    Quaternion startRotation;
    float interpSpeed;
    float lerpTime = -1;
}
