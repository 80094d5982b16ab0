/*
 * Builds and removes the runtime geometry of a circular board that is divided into pieces and
 * rings. The geometry is filled trapezoid meshes for the pieces, radial lines, ring circles, and a
 * goal outline around one ring segment with an optional crosshair. DrawPieces, DrawLinesAndRings
 * and DrawLineGoal create new GameObjects and keep them in four fixed 20-slot arrays. The matching
 * Destroy methods free those objects and null the slots. Drawing again without destroying first
 * overwrites slots and leaves the earlier objects in the scene with no reference. materials[0]
 * colors the goal and materials[1] everything else.
 */
using UnityEngine;
using UnityEngine.UI;

public class DrawMeshes : MonoBehaviour
{
    /// <summary>
    /// This small negative Z is shared by every goal part, so the goal sits at a different depth
    /// from board lines drawn near Z 0 and does not flicker against them.
    /// </summary>
    private const float AntiZFightingPosition = -0.05f;

    /// <summary>
    /// Draw loops write slot i-1 for i up to pieces or rings, so those counts must stay at or below
    /// 20.
    /// </summary>
    private GameObject[] lines = new GameObject[20];
    private GameObject[] circles = new GameObject[20];
    private GameObject[] meshes = new GameObject[20];
    /// <summary>
    /// DrawLineGoal uses fixed slots here: 0 and 1 for the edge lines, 2 and 3 for the arcs, 4 and
    /// 5 for the crosshair, and 10 to 13 for the corner dots.
    /// </summary>
    private GameObject[] goals = new GameObject[20];

    /// <summary>
    /// This sprite object is cloned into the four goal corner dots.
    /// </summary>
    [SerializeField]
    private SpriteRenderer goalCorner;
    
    /// <summary>
    ///     0 = goal
    ///     1 = material for pieces of cake
    /// </summary>
    [SerializeField]
    private Material[] materials = new Material[2];

    /// <summary>
    ///     Defines circle thickness.
    /// </summary>
    [SerializeField]
    [UnityEngine.Serialization.FormerlySerializedAs("ThetaScale")]
    private float thetaScale = 0.01f;

    /// <summary>
    /// Builds a gray UI Image stretched from start to end. With the pivot at the left middle and
    /// the position at start, the rect grows toward end, taking the distance as its length and
    /// width as its height. Example: start (0,0,0) and end (3,4,0) give a size of (5, width) and a
    /// rotation of atan2(4,3), which is about 53.13 degrees.
    /// </summary>
    public static GameObject DrawUILine(string objectName, Vector3 start, Vector3 end, float width,
        Transform parent = null, Material material = null, Sprite sprite = null)
    {
        GameObject myLine = new GameObject();
        myLine.name = objectName;

        if (parent != null)
        {
            myLine.transform.parent = parent;
        }

        // Adding a RectTransform replaces the GameObject's plain Transform, which the Image needs.
        var rectTransform = myLine.AddComponent<RectTransform>();
        var image = myLine.AddComponent<Image>();
        image.sprite = sprite;
        image.color = new Color(0.6f, 0.6f, 0.6f);

        Vector3 difference = end - start;
        rectTransform.sizeDelta = new Vector2(difference.magnitude, width);
        rectTransform.pivot = new Vector2(0f, 0.5f);
        rectTransform.position = start;
        float angle = Mathf.Atan2(difference.y, difference.x) * Mathf.Rad2Deg;
        rectTransform.rotation = Quaternion.Euler(0f, 0f, angle);
        return myLine;
    }


    /// <summary>
    ///     Draws pieces of cake.
    /// </summary>
    public void DrawPieces(int pieces, float degree)
    {
        // Half the angular width of one piece: 8 pieces give 22.5, so each piece spans 45 degrees.
        float degreePerPieceHalf = (360f / pieces) / 2f;
        for (int i = 1; i <= pieces; i++)
        {
            // Piece i is centered at degree + i * 45 for 8 pieces. Because i starts at 1, the last
            // piece lands on degree + 360, which is the same direction as degree.
            float currentDegree = degree + (i * degreePerPieceHalf * 2);
            float pointDegreeLeft = AngleCalculator.Mod360(currentDegree - degreePerPieceHalf);
            float pointDegreeRight = AngleCalculator.Mod360(currentDegree + degreePerPieceHalf);
            // Pulling each edge in by one degree leaves a two-degree gap between neighbours.
            // Example: degree 0, 8 pieces, i 1 gives center 45, left 22.5 moved to 23.5, and right
            // 67.5 moved to 66.5.
            pointDegreeLeft++;
            pointDegreeRight--;
            Vector3[] vertices = new Vector3[4];
            Vector3 center = new Vector3(0f, 0f, -1f);
            // Vertex order is inner-left, outer-left, outer-right, inner-right, with radii 1 and
            // 4. DrawNewQuadrangle's fixed triangle list depends on this order.
            vertices[0] = AngleCalculator.AngleToPosition2D(center, 1, pointDegreeLeft);
            vertices[1] = AngleCalculator.AngleToPosition2D(center, 4, pointDegreeLeft);
            vertices[2] = AngleCalculator.AngleToPosition2D(center, 4, pointDegreeRight);
            vertices[3] = AngleCalculator.AngleToPosition2D(center, 1, pointDegreeRight);
            string goName = "trapezoid" + i;
            meshes[i - 1] = DrawNewQuadrangle(vertices, goName, materials[1]);
        }
    }

    public void DestroyPieces()
    {
        // Slots that were never filled are null; Unity's Destroy accepts null. A filled slot's
        // mesh was made at runtime, so it is destroyed too.
        for (int i = 0; i < meshes.Length; i++)
        {
            if (meshes[i] != null) Destroy(meshes[i].GetComponent<MeshFilter>().sharedMesh);
            Destroy(meshes[i]);
            meshes[i] = null;
        }
    }

    /// <summary>
    ///     Draws cross lines and rings.
    /// </summary>
    public void DrawLinesAndRings(float radius, int pieces, int rings, float degree)
    {
        // Uses the same half-piece angle as DrawPieces, so the lines fall on the piece borders.
        float degreePerPieceHalf = (360f / pieces) / 2f;

        //Draws the lines.
        for (int i = 1; i <= pieces; i++)
        {
            // Subtracting half a piece puts each line between piece centers. Example: 8 pieces,
            // degree 0, i 1 gives 22.5 degrees.
            float currentDegree = AngleCalculator.Mod360(degree + (i * degreePerPieceHalf * 2) - degreePerPieceHalf);
            Vector3 outerPosition =
                AngleCalculator.AngleToPosition2D(new Vector3(0f, 0f, -0.0001f), radius, currentDegree);
            string goName = "Line" + i;
            lines[i - 1] = DrawLine(goName, Vector3.zero, outerPosition, 0.1f, materials[1]);
        }

        for (int i = 1; i <= rings; i++)
        {
            // Rings are evenly spaced out to radius: radius 4 with 4 rings gives radii 1, 2, 3 and
            // 4.
            float currentRadius = (radius / rings) * i;
            // Axis 2 selects the XY plane in DrawCircleAroundAxis.
            circles[i - 1] = DrawCircleAroundAxis(currentRadius, 0.1f, 2, materials[1]);
        }
    }

    /// <summary>
    ///     Destroys and then set null all the lines.
    /// </summary>
    public void DestroyLines()
    {
        for (int i = 0; i < lines.Length; i++)
        {
            Destroy(lines[i]);
            lines[i] = null;
        }
    }

    /// <summary>
    ///     Destroys and then set null all the circles.
    /// </summary>
    public void DestroyCircles()
    {
        for (int i = 0; i < circles.Length; i++)
        {
            Destroy(circles[i]);
            circles[i] = null;
        }
    }

    /// <summary>
    ///     Destroys and then set null all the goals.
    /// </summary>
    public void DestroyGoals()
    {
        for (int i = 0; i < goals.Length; i++)
        {
            // Only this destroy loop skips null slots, because slots 6 to 9 and 14 and up are
            // never filled.
            if (goals[i] != null)
            {
                Destroy(goals[i]);
                goals[i] = null;
            }
        }
    }

    public void DrawLineGoal(float radius, int pieces, int rings, float degree, int currentRing, Vector3 mouse)
    {
        // currentRing is 1-based. Example: radius 4, rings 4, currentRing 2 give inner 1 and outer
        // 2; currentRing 1 gives inner 0.
        float outerRadius = (radius / rings) * currentRing;
        float innerRadius = (radius / rings) * (currentRing - 1);
        float degreePerPieceHalf = (360f / pieces) / 2f;
        float width = 0.1f;
        Vector3 translation = new Vector3(0f, 0f, AntiZFightingPosition);
        Material mat = materials[0];

        // The four corners lie on the segment's edges at degree ± half a piece. The "horizontal"
        // names use the inner radius and the "vertical" names use the outer one.
        Vector3 horizontalRight = AngleCalculator.AngleToPosition2D(translation, innerRadius,
            degree + degreePerPieceHalf);
        Vector3 verticalRight = AngleCalculator.AngleToPosition2D(translation, outerRadius, degree + degreePerPieceHalf);
        Vector3 horizontalLeft = AngleCalculator.AngleToPosition2D(translation, innerRadius,
            degree - degreePerPieceHalf);
        Vector3 verticalLeft = AngleCalculator.AngleToPosition2D(translation, outerRadius, degree - degreePerPieceHalf);

        // The previous goal is cleared first, so calling this repeatedly does not pile up objects.
        DestroyGoals();

        // The first dot is built and styled in slot 10, and the other three are cloned from it so
        // they inherit its scale and material.
        goals[10] = Instantiate(goalCorner.gameObject, horizontalRight, Quaternion.identity);
        goals[10].transform.localScale = new Vector3(width, width, width);
        goals[10].GetComponent<SpriteRenderer>().material = mat;
        goals[10].name = "GoalDot" + 1;
        goals[11] = Instantiate(goals[10], verticalRight, Quaternion.identity);
        goals[11].name = "GoalDot" + 2;
        goals[12] = Instantiate(goals[10], horizontalLeft, Quaternion.identity);
        goals[12].name = "GoalDot" + 3;
        goals[13] = Instantiate(goals[10], verticalLeft, Quaternion.identity);
        goals[13].name = "GoalDot" + 4;

        goals[0] = DrawLine("GoalLine" + 1, horizontalRight, verticalRight, width, mat);
        goals[1] = DrawLine("GoalLine" + 2, horizontalLeft, verticalLeft, width, mat);
        // The arcs start at the left edge angle. It is converted to radians because DrawCirclePart
        // steps in radians.
        float halfCircleRotation = (degree - degreePerPieceHalf) * Mathf.Deg2Rad;
        // The outer arc ends exactly at the right outer corner and the inner arc at the right
        // inner corner.
        goals[2] = DrawCirclePart(outerRadius, width, pieces, halfCircleRotation, mat, "GoalLine" + 3, verticalRight);
        goals[3] = DrawCirclePart(innerRadius, width, pieces, halfCircleRotation, mat, "GoalLine" + 4, horizontalRight);

        Vector3 mouseHorizontalRight = Vector3.zero;
        Vector3 mouseHorizontalLeft = Vector3.zero;
        Vector3 mouseUp = Vector3.zero;
        Vector3 mouseDown = Vector3.zero;
        // Vector3.zero means no mouse position, so no crosshair is drawn and slots 4 and 5 stay
        // null.
        if (mouse != Vector3.zero)
        {
            // Each arm reaches 0.4 from the mouse, making a cross 0.8 wide and 0.8 tall.
            mouseHorizontalRight.x = mouse.x - 0.4f;
            mouseHorizontalRight.y = mouse.y;
            mouseHorizontalRight.z = AntiZFightingPosition;
            mouseHorizontalLeft.x = mouse.x + 0.4f;
            mouseHorizontalLeft.y = mouse.y;
            mouseHorizontalLeft.z = AntiZFightingPosition;
            mouseUp.x = mouse.x;
            mouseUp.y = mouse.y + 0.4f;
            mouseUp.z = AntiZFightingPosition;
            mouseDown.x = mouse.x;
            mouseDown.y = mouse.y - 0.4f;
            mouseDown.z = AntiZFightingPosition;
        }

        if (mouse != Vector3.zero)
        {
            goals[4] = DrawLine("GoalLine" + 5, mouseHorizontalLeft, mouseHorizontalRight, width, mat);
            goals[5] = DrawLine("GoalLine" + 6, mouseDown, mouseUp, width, mat);
        }
    }

    /// <summary>
    /// Sets only indices 0 and 1, which relies on LineRenderer's default of two positions.
    /// </summary>
    public GameObject DrawLine(string objectName, Vector3 start, Vector3 end, float width, Material material)
    {
        GameObject myLine = new GameObject();
        myLine.name = objectName;
        LineRenderer lr = myLine.AddComponent(typeof(LineRenderer)) as LineRenderer;
        lr.SetPosition(0, start);
        lr.SetPosition(1, end);
        lr.startWidth = width;
        lr.endWidth = width;
        lr.material = material;
        return myLine;
    }

    /// <summary>
    /// The two triangles 0,1,2 and 0,2,3 split the quad along the diagonal from vertex 0 to vertex
    /// 2. Their winding decides which face is visible.
    /// </summary>
    private GameObject DrawNewQuadrangle(Vector3[] vertices, string objectName, Material material)
    {
        GameObject myLine = new GameObject();
        myLine.name = objectName;
        Mesh mesh = new Mesh();
        MeshFilter mf = myLine.AddComponent(typeof(MeshFilter)) as MeshFilter;
        MeshRenderer mr = myLine.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
        mr.enabled = true;
        mesh.vertices = vertices;
        mesh.triangles = new int[] { 0, 1, 2, 0, 2, 3 };
        mesh.name = objectName + "Mesh";
        // The mesh is created here and belongs to this object; DestroyPieces frees it through
        // sharedMesh.
        mf.mesh = mesh;
        mr.sharedMaterial = material;
        return myLine;
    }

    /// <summary>
    /// axis picks the plane: 0 draws in YZ, 1 in XZ, and 2 in XY. Any other value leaves the name
    /// and positions unset.
    /// </summary>
    private GameObject DrawCircleAroundAxis(float radius, float width, int axis, Material material)
    {
        var myLine = new GameObject();
        switch (axis)
        {
            case 0:
                myLine.name = "CircleX";
                break;
            case 1:
                myLine.name = "CircleY";
                break;
            case 2:
                myLine.name = "CircleZ";
                break;
            default:
                Debug.Log("drawLine run in default switch");
                break;
        }

        LineRenderer lr = myLine.AddComponent(typeof(LineRenderer)) as LineRenderer;
        lr.startWidth = width;
        lr.endWidth = width;
        lr.material = material;

        float rad = 0;
        // With thetaScale 0.01 there are 101 points, 3.6 degrees apart. rad is advanced before
        // each point, so the points run from 3.6 to 363.6 degrees and the last one overlaps the
        // first, closing the ring.
        int positionCount = (int)(1f / thetaScale + 1);
        lr.positionCount = positionCount;
        for (int i = 0; i < positionCount; i++)
        {
            rad += 2 * Mathf.PI * thetaScale;

            float x = radius * Mathf.Cos(rad);
            float y = radius * Mathf.Sin(rad);

            switch (axis)
            {
                case 0:
                    lr.SetPosition(i, new Vector3(0, y, x));
                    break;
                case 1:
                    lr.SetPosition(i, new Vector3(y, 0, x));
                    break;
                case 2:
                    lr.SetPosition(i, new Vector3(x, y, 0));
                    break;
                default:
                    Debug.Log("drawLine run in default switch");
                    break;
            }
        }

        return myLine;
    }

    private GameObject DrawCirclePart(float radius, float width, int pieces, float rotation, Material material,
        string objectName, Vector3 endPosition)
    {
        GameObject myLine = new GameObject();
        myLine.name = objectName;
        LineRenderer lr = myLine.AddComponent(typeof(LineRenderer)) as LineRenderer;
        lr.startWidth = width;
        lr.endWidth = width;
        lr.material = material;

        float rad = 0;
        // Integer division gives one piece's share of the circle's steps: thetaScale 0.01 and 8
        // pieces give 101 / 8 = 12, plus 2, for 14 positions.
        int positionCount = (int)(1f / thetaScale + 1) / pieces;
        positionCount += 2;

        lr.positionCount = positionCount;
        // The first 13 points step 3.6 degrees from rotation and cover 43.2 of the 45 degrees. The
        // final position is then snapped to endPosition so the arc meets the corner exactly.
        for (int i = 0; i < positionCount - 1; i++)
        {
            // Sine for x and cosine for y measure the angle from +Y toward +X.
            float x = radius * Mathf.Sin(rad + rotation);
            float y = radius * Mathf.Cos(rad + rotation);

            rad += 2 * Mathf.PI * thetaScale;
            lr.SetPosition(i, new Vector3(x, y, AntiZFightingPosition));
        }

        lr.SetPosition(lr.positionCount - 1, new Vector3(endPosition.x, endPosition.y, AntiZFightingPosition));
        return myLine;
    }
}
