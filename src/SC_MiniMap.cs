/*
 * Every LateUpdate, this object moves over Player on the horizontal plane and keeps its own
 * height.
 */
using UnityEngine;

public class SC_MiniMap : MonoBehaviour
{
    public GameObject Player;

    private void LateUpdate()
    {
        Vector3 newPosition = Player.transform.position;
        newPosition.y = transform.position.y;
        transform.position = newPosition;
    }
}
