/*
 * Draws a tinted, textured quad right after its camera renders, using a material built from the
 * "Scribe/PostRender" shader. The texture can be a grid of texSegmentsX by texSegmentsY cells. A
 * timer steps through the cells by setting the scale and offset of _MainTex_ST. OnEnable restarts
 * at the first cell with a full timer.
 */
using UnityEngine;

/// <summary>
/// Data necessary for rendering camera OnPostRendering
/// </summary>
[System.Serializable]
public class PostRenderData
{
    public Texture2D texture;
    public Color color = Color.white;

    [Range(1, 16)]
    public int texSegmentsX = 1;
    [Range(1, 16)]
    public int texSegmentsY = 1;
    [Range(0, 2)]
    public float texSegmentTime = 1;
}
public class PostRenderEffect : MonoBehaviour
{
    public PostRenderData effectParams;

    float texSegmentCurrTime;
    int startSegment;
    Mesh planeMesh;
    Material matPostRender;
    Camera mainCam;
    Matrix4x4 mat;

    int idColor;
    int idMainTex;
    int idMainTexST;

    /// <summary>
    /// The quad spans -width to width and -height to height at z 0.01, with UVs on the corners and
    /// two triangles. With 1 and 1, it spans -1 to 1 on both axes.
    /// </summary>
    Mesh CreateMesh(float width, float height)
    {
        Mesh m = new Mesh();
        m.name="ScriptedMesh";

        m.vertices=new Vector3[]
        {
            new Vector3(-width, -height, 0.01f),
            new Vector3(width, -height, 0.01f),
            new Vector3(width, height, 0.01f),
            new Vector3(-width, height, 0.01f)
        };

        m.uv=new Vector2[]
        {
            new Vector2 (0, 0),
            new Vector2 (1, 0),
            new Vector2(1, 1),
            new Vector2 (0, 1)
        };

        m.triangles=new int[] { 0, 1, 2, 0, 2, 3 };

        return m;
    }

    void Awake()
    {
        mainCam=GetComponent<Camera>();
        planeMesh=CreateMesh(1f, 1f);
        matPostRender=new Material(Shader.Find("Scribe/PostRender"));

        // Property IDs are looked up once here, so the per-frame setters avoid string lookups.
        idColor=Shader.PropertyToID("_Color");
        idMainTex=Shader.PropertyToID("_MainTex");
        idMainTexST=Shader.PropertyToID("_MainTex_ST");
    }

    void OnEnable()
    {
        startSegment=0;
        texSegmentCurrTime=effectParams.texSegmentTime;
    }

    void OnPostRender()
    {
        int numSegments = effectParams.texSegmentsX * effectParams.texSegmentsY;
        if (numSegments > 1)
        {
            float scaleX = 1f / effectParams.texSegmentsX;
            float scaleY = 1f / effectParams.texSegmentsY;

            // Counts down by the frame's time, so each cell lasts texSegmentTime seconds at any
            // frame rate.
            texSegmentCurrTime-=Time.deltaTime;

            if (texSegmentCurrTime <= 0)
            {
                texSegmentCurrTime=effectParams.texSegmentTime;
                startSegment++;
            }

            // After the last cell the sequence wraps back to the first.
            if (startSegment >= numSegments)
            {
                startSegment=0;
            }

            // Cells are counted row by row from UV origin. With a 4 by 2 grid, segment 5 gives sx
            // 1 and sy 1, so the scale is (0.25, 0.5) and the offset is (0.25, 0.5).
            int sx = startSegment % effectParams.texSegmentsX;
            int sy = startSegment / effectParams.texSegmentsX;

            matPostRender.SetVector(idMainTexST, new Vector4(scaleX, scaleY, sx * scaleX, sy * scaleY));
        }
        else
        {
            matPostRender.SetVector(idMainTexST, new Vector4(1f, 1f, 0f, 0f));
        }

        matPostRender.SetTexture(idMainTex, effectParams.texture);
        matPostRender.SetColor(idColor, effectParams.color);

        // SetPass must bind the material before DrawMeshNow, because DrawMeshNow draws immediately
        // with the current pass.
        matPostRender.SetPass(0);
        Graphics.DrawMeshNow(planeMesh, Vector3.zero, Quaternion.identity);
    }
}
