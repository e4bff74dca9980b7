/*
 * Builds at runtime a unit quad split into horizontal bands whose vertex colours follow a gradient
 * from bottom to top, and renders it through its own MeshFilter and MeshRenderer. Awake creates
 * the geometry once; SetGradient only marks colours as pending, and Update writes the colour list
 * into the mesh.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkyQuad : MonoBehaviour
{
    [Tooltip("This material must support vertex colours to work")]
    public Material material;
    [Tooltip("As gradients have a maximum number of keys of 8 it may make sense to have this as a multiple of 8")]
    [SerializeField]
    private int verticalSteps = 32;
    [SerializeField]
    private Gradient gradient;

    private Mesh mesh;
    private List<Color> meshColours;
    private List<List<int>> horizontalVerts;

    private void Awake()
    {
        mesh = new Mesh();

        List<Vector3> verts = new List<Vector3>();
        List<int> triangles = new List<int>();

        meshColours = new List<Color>();

        List<Vector2> uvs = new List<Vector2>();

        // Each of verticalSteps + 1 rows adds a left and right vertex at x = -0.5 and 0.5, so 32
        // steps give 66 vertices spaced 1/32 apart in y from -0.5 to 0.5.
        for (int i = 0; i <= verticalSteps; i++)
        {
            float vert = (float)i / verticalSteps;

            verts.Add(new Vector3(-0.5f, vert - 0.5f, 0));
            verts.Add(new Vector3(0.5f, vert - 0.5f, 0));

            uvs.Add(new Vector2(0, vert));
            uvs.Add(new Vector2(1, vert));

            meshColours.Add(Color.white);
            meshColours.Add(Color.white);


            if (i > 0)
            {
                // Two triangles join the previous row's pair (start, start+1) to this row's pair
                // (start+2, start+3); for i = 1 they are 0,3,1 and 0,2,3.
                int start = (i - 1) * 2;

                triangles.Add(start);
                triangles.Add(start + 3);
                triangles.Add(start + 1);

                triangles.Add(start);
                triangles.Add(start + 2);
                triangles.Add(start + 3);
            }
        }

        mesh.SetVertices(verts);
        mesh.SetUVs(0, uvs);
        mesh.SetTriangles(triangles.ToArray(), 0);
        mesh.RecalculateNormals();
        // UpdateColorsArray writes by index into the white entries already added, one per vertex,
        // so it must run after the vertex loop and before SetColors.
        UpdateColorsArray();
        mesh.SetColors(meshColours);


        gameObject.AddComponent<MeshFilter>().mesh = mesh;

        MeshRenderer meshRenderer = gameObject.AddComponent<MeshRenderer>();
        meshRenderer.material = material;
        meshRenderer.useLightProbes = false;
        meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
    }

    [ContextMenu("Update Colours")]
    private void UpdateColors()
    {
        UpdateColorsArray();
        mesh.SetColors(meshColours);
    }

    private void UpdateColorsArray()
    {
        for (int i = 0; i <= verticalSteps; i++)
        {
            Color col = gradient.Evaluate((float)i / verticalSteps);

            // Row i owns vertices 2i and 2i+1, so both ends of a row share one colour and the
            // gradient varies only vertically.
            meshColours[i * 2] = col;
            meshColours[i * 2 + 1] = col;
        }
    }

    private bool updateColoursPending;

    public void SetGradient(Gradient pGradient)
    {
        updateColoursPending = true;
        gradient = pGradient;
    }

    private void Update()
    {
        if (updateColoursPending)
        {
            UpdateColors();
        }
    }

    #region Gizmos
    public void OnDrawGizmos()
    {
        DrawGizmos(false);
    }

    public void OnDrawGizmosSelected()
    {
        DrawGizmos(true);
    }

    private void DrawGizmos(bool pSelected)
    {
        // The gizmo preview shows only in edit mode, where Awake has not built the mesh.
        if (!Application.isPlaying)
        {
            float alpha = pSelected ? 0.6f : 0.2f;
            Gizmos.color = new Color(0f, 0f, 1f, alpha);
            Gizmos.matrix = transform.localToWorldMatrix;
            Gizmos.DrawCube(new Vector3(0f, 0f, 0f), new Vector3(1f, 1f, 0f));
        }
    }
    #endregion
}
