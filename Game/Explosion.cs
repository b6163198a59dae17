/*
 * Unity component whose startup, per-frame and collision callbacks perform no actions.
 */
using UnityEngine;

public class Explosion : MonoBehaviour
{
    void Start()
    {
        
    }
    void Update()
    {
        
    }

    private void OnCollisionEnter(Collision collision)
    {
        
    }
}
