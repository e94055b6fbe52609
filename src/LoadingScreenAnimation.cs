using UnityEngine;

public class LoadingScreenAnimation : MonoBehaviour
{
    private UnityEngine.UI.Image img;
    private SpriteRenderer sprite;

    // Start is called before the first frame update
    void Start()
    {
        img = GetComponent<UnityEngine.UI.Image>();
        sprite = GetComponent<SpriteRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        // Copied every frame so the UI Image follows the SpriteRenderer's animation.
        img.sprite = sprite.sprite;
    }
}
