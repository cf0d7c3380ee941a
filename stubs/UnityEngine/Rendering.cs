// Stand-in for the Unity engine: meshes, renderers, colliders, cameras, ray picking and GL lines. Nothing is drawn on a screen.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector3[] normals = new Vector3[0];
        public int[] triangles = new int[0];
        public Vector2[] uv, uv1, uv2;
        /// <summary>
        /// Unity recalculates bounds when triangles are assigned; here bounds change only through
        /// RecalculateBounds.
        /// </summary>
        public Bounds bounds;

        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = new Bounds(); return; }
            Vector3 min = vertices.Aggregate(Vector3.Min), max = vertices.Aggregate(Vector3.Max);
            bounds = new Bounds((min + max) / 2, max - min);
        }

        public void RecalculateNormals()
        {
            normals = new Vector3[vertices.Length];
            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                int a = triangles[i], b = triangles[i + 1], c = triangles[i + 2];
                Vector3 n = Vector3.Cross(vertices[b] - vertices[a], vertices[c] - vertices[a]);
                normals[a] += n; normals[b] += n; normals[c] += n;
            }
            for (int i = 0; i < normals.Length; i++) normals[i] = normals[i].normalized;
        }

        public void CombineMeshes(CombineInstance[] combine)
        {
            List<Vector3> verts = new List<Vector3>();
            List<int> tris = new List<int>();
            foreach (CombineInstance ci in combine)
            {
                // Only vertices and triangles are merged; normals and uv keep their old values,
                // where Unity's CombineMeshes combines them as well.
                tris.AddRange(ci.mesh.triangles.Select(t => t + verts.Count));
                verts.AddRange(ci.mesh.vertices.Select(v => ci.transform.MultiplyPoint3x4(v)));
            }
            vertices = verts.ToArray();
            triangles = tris.ToArray();
        }

        /// <summary>
        /// Does nothing; Unity's Optimize reorders the mesh data for rendering without changing its
        /// shape.
        /// </summary>
        public void Optimize() { }
    }

    public struct CombineInstance
    {
        public Mesh mesh;
        public Matrix4x4 transform;
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        public Mesh mesh
        {
            get { return sharedMesh ?? (sharedMesh = new Mesh()); }
            set { sharedMesh = value; }
        }
    }

    public class Material : Object
    {
        /// <summary>
        /// Always true, and nothing is drawn.
        /// </summary>
        public bool SetPass(int pass) { return true; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
    }

    public class MeshRenderer : Renderer { }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public class TextMesh : Component
    {
        public string text;
    }

    public class Texture2D : Object
    {
        public int width, height;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Font : Object { }

    public class TextAsset : Object
    {
        public string text;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public bool orthographic;
        public float orthographicSize = 5;

        // The camera tagged MainCamera.
        public static Camera main
        {
            get
            {
                return Player.objects.Where(o => o.active && o.tag == "MainCamera")
                    .Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);
            }
        }

        public static Camera mainCamera { get { return main; } }

        float halfHeight { get { return Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2); } }
        float aspect { get { return (float)Screen.width / Screen.height; } }

        public Ray ScreenPointToRay(Vector3 p)
        {
            Vector3 local = new Vector3((2 * p.x / Screen.width - 1) * halfHeight * aspect, (2 * p.y / Screen.height - 1) * halfHeight, 1);
            return new Ray(transform.position, transform.rotation * local);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            // Always a perspective projection, even when orthographic is set, unlike Unity.
            return new Vector3((local.x / (local.z * halfHeight * aspect) + 1) * Screen.width / 2,
                (local.y / (local.z * halfHeight) + 1) * Screen.height / 2, local.z);
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public static class Physics
    {
        // The nearest enabled box collider of an active object, tested in the collider's own frame.
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = new RaycastHit { distance = float.MaxValue };
            foreach (GameObject go in Player.objects.Where(o => o.active))
            {
                BoxCollider box = go.GetComponent<BoxCollider>();
                if (box == null || !box.enabled) continue;
                // The object's rotation and position are applied but not its scale, whereas a
                // Unity BoxCollider grows with its transform's scale; colliders other than
                // BoxCollider are never hit.
                Quaternion inverse = Quaternion.Inverse(go.transform.rotation);
                Vector3 o = inverse * (ray.origin - go.transform.position), d = inverse * ray.direction;
                Vector3 min = box.center - box.size / 2, max = box.center + box.size / 2;
                float near = 0, far = float.MaxValue;
                float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, mins = { min.x, min.y, min.z }, maxs = { max.x, max.y, max.z };
                for (int i = 0; i < 3 && near <= far; i++)
                {
                    if (System.Math.Abs(ds[i]) < 1e-9f)
                    {
                        if (os[i] < mins[i] || os[i] > maxs[i]) near = float.MaxValue;
                        continue;
                    }
                    float t1 = (mins[i] - os[i]) / ds[i], t2 = (maxs[i] - os[i]) / ds[i];
                    near = Mathf.Max(near, Mathf.Min(t1, t2));
                    far = Mathf.Min(far, Mathf.Max(t1, t2));
                }
                if (near <= far && near < hit.distance)
                    hit = new RaycastHit { collider = box, distance = near, point = ray.GetPoint(near) };
            }
            return hit.collider != null;
        }
    }

    // Records the line vertices drawn in the frame.
    public static class GL
    {
        public const int LINES = 1;
        public static List<Vector3> lines = new List<Vector3>();
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Vertex3(float x, float y, float z) { lines.Add(new Vector3(x, y, z)); }
    }
}
