/*
 * Colours the shared mesh's vertices by index. The first 80% are opaque white, and the rest fade
 * toward transparent black in steps of 0.12.
 */
using UnityEngine;

[ExecuteAlways]
public class VertexColors : MonoBehaviour
{
    void Start()
    {
        Mesh mesh = GetComponent<MeshFilter>().sharedMesh;
        Vector3[] vertices = mesh.vertices;
        Color[] colors = new Color[vertices.Length];

        float factor = 0.8f;

        float t = 0;
        for (int i = 0; i < vertices.Length; i++)
        {
            // With 100 vertices, indices 81 to 89 fade, and from index 90 on, t is clamped at 1,
            // which is fully transparent.
            if ((float)i / (float)vertices.Length > factor)
            {
                colors[i] = Color.Lerp(Color.white, new Color(0,0,0,0), t);
                t += 0.12f;
                if (t > 1)
                {
                    t = 1;
                }
            }
            else
            {
                colors[i] = new Color(1, 1, 1, 1);
            }
        }
        mesh.colors = colors;
    }
}
