/*
 * Makes the camera trail a target. Start places it at the target plus FollowOffset and aims it at
 * the target plus LookAtOffset. Each frame after that, both the position and the aim point ease
 * toward those spots.
 */
using UnityEngine;

public class SC_Camera : MonoBehaviour
{
    public GameObject Target;
    public Vector3 LookAtOffset;
    public Vector3 FollowOffset;
    public float FollowStrengthView;

    /// <summary>
    /// Smoothed aim point kept between frames, so the look direction eases instead of snapping;
    /// Start seeds it with the unsmoothed point.
    /// </summary>
    private Vector3 previousTargetLookAt;

    void Start()
    {
        previousTargetLookAt = Target.transform.position + LookAtOffset;
        Vector3 TargetPosition = Target.transform.position;
        Vector3 TargetFollowPosition = TargetPosition + FollowOffset;
        Vector3 TargetLookAtPosition = TargetPosition + LookAtOffset;
        transform.position = TargetFollowPosition;
        transform.LookAt(TargetLookAtPosition);
    }

    void Update()
    {
        Vector3 TargetPosition = Target.transform.position;
        Vector3 TargetFollowPosition = TargetPosition + FollowOffset;
        Vector3 TargetLookAtPosition = TargetPosition + LookAtOffset;
        // The lerp factor is deltaTime over FollowStrengthView, so a larger value follows more
        // slowly; e.g. 0.02 s / 0.2 closes a tenth of the gap per frame.
        Vector3 interpolatedPosition = Vector3.Lerp(transform.position, TargetFollowPosition, Time.deltaTime / FollowStrengthView);
        Vector3 interpolatedLookAtPosition = Vector3.Lerp(previousTargetLookAt, TargetLookAtPosition, Time.deltaTime / FollowStrengthView);
        previousTargetLookAt = interpolatedLookAtPosition;
        transform.position = interpolatedPosition;
        transform.LookAt(interpolatedLookAtPosition);
    }


}
