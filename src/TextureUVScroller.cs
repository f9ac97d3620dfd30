/*
 * Scrolls the main texture by growing its UV offset each frame, at speedX and speedY UV units per
 * second.
 */
using UnityEngine;

public class TextureUVScroller : MonoBehaviour
{

    public float speedY = 0.5f;
    public float speedX = 0.5f;
    public Material targetMaterial;
    float timeWentY;
    float timeWentX;
    Vector2 texOffset;

    void Start()
    {
        // Renderer.material gives this renderer its own material instance, so other objects
        // sharing the asset do not scroll.
        targetMaterial = GetComponent<Renderer>().material;
    }

    void Update()
    {

        timeWentY += Time.deltaTime * speedY;
        timeWentX += Time.deltaTime * speedX;

        texOffset = new Vector2(timeWentX, timeWentY);
        targetMaterial.SetTextureOffset("_MainTex", texOffset);
    }

}
