using UnityEngine;

/// <summary>
/// Draws the SphereCollider radius as a flat circle in local space around the boat.
/// </summary>
public class BoatLineRenderer : MonoBehaviour
{
    [SerializeField] Color lineColor;
    [SerializeField] LineRenderer circleRenderer;

    bool renderSet = false;

    [Range(3, 200)]
    [SerializeField] int numSegments = 128;

    [Range(0, 1)]
    [SerializeField] float visibilityPercent = 1f;

    [SerializeField] float lineWidth = 0.5f;
    float sphereRadius = 0;
    Material lineMaterial;

    public int NumSegments { get => numSegments; }
    public float LineWidth { get => lineWidth; }
    public Color LineColor { get => lineColor; set => lineColor = value; }
    public float SphereRadius { get => sphereRadius; set => sphereRadius = value; }
    public LineRenderer CircleRenderer { get => circleRenderer; set => circleRenderer = value; }

    // Start is called before the first frame update
    void Start()
    {
        SphereRadius = this.gameObject.GetComponent<SphereCollider>().radius;

        // Alpha is applied to the color only once here; a color set later through SetColor keeps
        // its own alpha.
        lineColor.a = visibilityPercent;

        DoRenderer();
        CircleRenderer.enabled = true;
    }

    public void SetLineWidth(float width)
    {
        lineWidth = width;
        DoRenderer();
    }

    /// <summary>
    /// Needed in case we need to turn the line red when bonus boat kills the jaws
    /// </summary>
    /// <param name="color"></param>
    public void SetColor(Color color)
    {
        // Only stores the color; it does not appear until DoRenderer runs again.
        LineColor = color;
    }

    public void DoRenderer()
    {
        if (CircleRenderer != null)
        {
            // The Material is created on the first call and reused after; the shader must be
            // included in the build or Shader.Find returns null.
            if (lineMaterial == null)
                lineMaterial = new Material(Shader.Find("Particles/Alpha Blended"));
            CircleRenderer.material = lineMaterial;
            CircleRenderer.startWidth = LineWidth;
            CircleRenderer.startColor = LineColor;
            CircleRenderer.endColor = LineColor;
            // One point more than the segment count, so the last point lands on the first and
            // closes the circle.
            CircleRenderer.positionCount = NumSegments + 1;
            CircleRenderer.useWorldSpace = false;

            float theta = (2f * Mathf.PI) / numSegments;
            float currentAngle = 0;
            for (int i = 0; i < (numSegments + 1); i++)
            {
                float x = SphereRadius * Mathf.Cos(currentAngle);
                float z = SphereRadius * Mathf.Sin(currentAngle);
                Vector3 pos = new Vector3(x, 0, z);
                CircleRenderer.SetPosition(i, pos);
                currentAngle += theta;
            }
        }
    }

    public void ActivateCircle()
    {
        CircleRenderer.enabled = true;
    }

    public void DisableCircle()
    {
        CircleRenderer.enabled = false;
    }
}
