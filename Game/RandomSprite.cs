using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class RandomSprite : MonoBehaviour
{
    public Sprite[] sprites;

    // Start is called before the first frame update
    void Start()
    {
        // The upper bound is exclusive, so every sprite can be picked. The array must not be
        // empty.
        int i = Random.Range(0, sprites.Length);
        SpriteRenderer rend = GetComponent<SpriteRenderer>();
        rend.sprite = sprites[i];
    }
}
