/*
 * Singleton holding the skin list and a template material. SkinCar builds a fresh copy of the
 * template with the chosen skin's texture and assigns it to every renderer under the given
 * transform.
 */
using JellyTools;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CarSkins : MonoSingleton<CarSkins>
{
    [System.Serializable]
    public class CarSkin
    {
        public int ID;
        public Texture Texture;
        public Color BumperColor;
    }

    public CarSkin[] Skins;

    [SerializeField] private Material _carMaterial;

    // Start is called before the first frame update
    void Start()
    {
    }

    public void SkinCar(Transform carTransform, int desiredSkin = -1)
    {
        // -1 means a random index from 0 to Length - 1, since the integer Range excludes its upper
        // bound.
        if (desiredSkin == -1)
        {
            desiredSkin = UnityEngine.Random.Range(0, Skins.Length);
        }

        // A new material per call keeps texture changes off the shared template and other cars.
        Material carMat = new Material(_carMaterial.shader);
        carMat.CopyPropertiesFromMaterial(_carMaterial);
        carMat.mainTexture = Skins[desiredSkin].Texture;
        var renderers = carTransform.GetComponentsInChildren<Renderer>();
        foreach (var carRenderer in renderers)
        {
            carRenderer.material = carMat;
        }
    }
	// Update is called once per frame
	void Update()
    {
    }

    protected override void InternalInit()
    {
    }

    protected override void InternalOnDestroy()
    {
    }
}
