using UnityEngine;

public class Skinner : MonoBehaviour
{
    [SerializeField] private Transform _rootCarTransform;

    // Start is called before the first frame update
    void Start()
    {
        // Gives the car a random skin on start. The CarSkins instance must already exist at this
        // point.
        CarSkins.instance.SkinCar(_rootCarTransform);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
