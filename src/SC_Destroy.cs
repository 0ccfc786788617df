/*
 * Destroys its game object Timer seconds after Start runs.
 */
using UnityEngine;

public class SC_Destroy : MonoBehaviour
{
    public float Timer;

    void Start()
    {
        Invoke("DestroyThis", Timer);
    }

    public void DestroyThis()
    {
        Destroy(gameObject);
    }
}
