/*
 * Draws collider outlines as debug lines over a camera's image. ShowColliders attaches or enables
 * this component on cameras. Start builds the shared line material and schedules Init, which sorts
 * the colliders that share the camera's root Window into per-type lists. OnPostRender then walks
 * the box and mesh lists each frame, drawing with GL in each collider's local space. The scanned
 * collider array is static, so every instance shares it until Clear empties it; the file also
 * holds TrihedronGizmos, which draws an editor icon at its object's position.
 */
using System.Collections.Generic;
using UnityEngine;

public class RenderColliders : MonoBehaviour {
    /// <summary>
    /// Built once and shared by all instances; CreateLineMaterial skips creation while it exists.
    /// </summary>
    static Material lineMaterial;
    /// <summary>
    /// Scan result shared across instances: the first Init to run fills it, and later ones reuse it
    /// until Start or Clear sets it back to null.
    /// </summary>
    static Collider[] colliders;

    List<BoxCollider> boxColliders = new List<BoxCollider>();
    List<SphereCollider> sphereColliders = new List<SphereCollider>();
    List<CapsuleCollider> capsuleColliders = new List<CapsuleCollider>();
    List<MeshCollider> meshColliders = new List<MeshCollider>();

    void Start() {
        // Resetting here makes this instance's Init rescan the scene instead of reusing another
        // instance's array.
        colliders = null;
        CreateLineMaterial();
        // Init runs half a second later, so the scan sees the colliders that exist at that moment
        // rather than at Start.
        Invoke("Init", 0.5f);
    }

    void Init() {
        if (colliders == null) {
            colliders = FindObjectsOfType(typeof(Collider)) as Collider[];
        }
        // A collider is kept only when its root Window is the same as this camera's; two objects
        // with no Window both give null and so also match.
        Window window = gameObject.Window();
        foreach (Collider c in colliders) {
            if (c.gameObject.Window() == window) {
                // Each collider goes into at most one list; the as-casts yield null for other
                // types, and Unity's implicit bool conversion treats that as false.
                if (c as BoxCollider) {
                    boxColliders.Add(c as BoxCollider);
                } else if (c as MeshCollider) {
                    meshColliders.Add(c as MeshCollider);
                } else if (c as SphereCollider) {
                    sphereColliders.Add(c as SphereCollider);
                } else if (c as CapsuleCollider) {
                    capsuleColliders.Add(c as CapsuleCollider);
                }
            }
        }
    }

    public static void ShowColliders() {
        Camera[] cameras = FindObjectsOfType(typeof(Camera)) as Camera[];
        foreach (Camera cam in cameras) {
            // Only cameras outside any Window, or inside a Normal-style Window, get the overlay.
            if (cam.gameObject.Window() == null || cam.gameObject.Window().style == Window.WindowStyle.Normal) {
                RenderColliders rc = cam.GetComponent<RenderColliders>();
                if (rc != null) {
                    // Re-enabling does not rescan, since Start runs once per component; a freshly
                    // added component goes through Start and then Init.
                    rc.enabled = true;
                } else {
                    cam.gameObject.AddComponent<RenderColliders>();
                }
            }
        }
    }

    public static void HideColliders() {
        Camera[] cameras = FindObjectsOfType(typeof(Camera)) as Camera[];
        foreach (Camera cam in cameras) {
            RenderColliders rc = cam.GetComponent<RenderColliders>();
            if (rc != null) {
                rc.enabled = false;
            }
        }
    }

    /// <summary>
    /// Only drops the cached array; lists already built by live instances keep their entries, and
    /// the next Init to run rescans.
    /// </summary>
    public static void Clear() {
        colliders = null;
    }
    
    private static void CreateLineMaterial() {
        // Unity's implicit bool on Object is false for a null or destroyed material, so it is
        // rebuilt in either case.
        if( !lineMaterial ) {
        // Compiled from inline shader source: alpha blending lets the 0.8 alpha of the line colour
        // show, and with depth writes and culling off the lines neither occlude geometry nor
        // vanish by facing.
        lineMaterial = new Material( "Shader \"Lines/Colored Blended\" {" +
            "SubShader { Pass {" +
            " Blend SrcAlpha OneMinusSrcAlpha" +
            " ZWrite Off Cull Off Fog { Mode Off }" +
            " BindChannels {" +
            "  Bind \"vertex\", vertex Bind \"color\", color }" +
            "} } }" );
        // HideAndDontSave keeps the material and its shader out of the hierarchy and saved scenes,
        // and stops them being unloaded with a scene.
        lineMaterial.hideFlags = HideFlags.HideAndDontSave;
        lineMaterial.shader.hideFlags = HideFlags.HideAndDontSave;
     }
   }

   void OnPostRender() {
        // Runs after this camera renders; pass 0 of the material must be set before GL drawing.
        lineMaterial.SetPass( 0 );
        // One colour for every line drawn this frame: green at 80% opacity.
        GL.Color( new Color(0.2f, 1.0f, 0.2f, 0.8f) );
        // Iterates backwards so that RemoveAt on a destroyed collider does not shift entries not
        // yet visited.
        for (int i = boxColliders.Count - 1; i >= 0 ; i--) {
            BoxCollider boxCollider = boxColliders[i];
            // Unity's overloaded == reports destroyed colliders as null, so they are pruned here.
            if (boxCollider == null) {
                boxColliders.RemoveAt(i);
                continue;
            }
            if (!boxCollider.enabled) continue;

            ObjectPassType opt = boxCollider.GetComponent<ObjectPassType>();
            // Colliders tagged NoPass are not drawn; those without an ObjectPassType are.
            if (opt != null && opt.Type == ObjectPassType.PassType.NoPass) continue;

            // Colliders under a hidden Window are skipped, while those under no Window are drawn.
            if (boxCollider.gameObject.Window() != null && !boxCollider.gameObject.Window().visible) continue;

            GL.PushMatrix();
            // The vertices below are in the collider's local space; the pushed matrix maps them to
            // world space, and PopMatrix restores the previous one.
            GL.MultMatrix(boxCollider.transform.localToWorldMatrix);
            GL.Begin( GL.LINES );

            // Example: size (2,4,6) and center (0,0,0) give x from -1 to 1, y from -2 to 2 and
            // backZ -3.
            Vector3 halfBox = (boxCollider.size / 2.0f);
            Vector3 center = boxCollider.center;
            float leftX = center.x - halfBox.x;
            float rightX = center.x + halfBox.x;
            float downY = center.y - halfBox.y;
            float upY = center.y + halfBox.y;
            float backZ = center.z - halfBox.z;

            // Four segments outline the rectangle at backZ (bottom, top, left and right edges);
            // GL.LINES consumes vertices in pairs.
            GL.Vertex3(leftX, downY, backZ);
            GL.Vertex3(rightX, downY, backZ);

            GL.Vertex3(leftX, upY, backZ);
            GL.Vertex3(rightX, upY, backZ);

            GL.Vertex3(leftX, downY, backZ);
            GL.Vertex3(leftX, upY, backZ);

            GL.Vertex3(rightX, downY, backZ);
            GL.Vertex3(rightX, upY, backZ);

            GL.End();
            GL.PopMatrix();

        }
        
        for (int i = meshColliders.Count - 1; i >= 0 ; i--) {
            MeshCollider meshCollider = meshColliders[i];
            if (meshCollider == null) {
                meshColliders.RemoveAt(i);
                continue;
            }
            if (!meshCollider.enabled) continue;

            ObjectPassType opt = meshCollider.GetComponent<ObjectPassType>();
            if (opt != null && opt.Type == ObjectPassType.PassType.NoPass) continue;

            if (meshCollider.gameObject.Window() != null && !meshCollider.gameObject.Window().visible) continue;

            GL.PushMatrix();
            GL.MultMatrix(meshCollider.transform.localToWorldMatrix);
            GL.Begin( GL.LINES );

            Mesh mesh = meshCollider.sharedMesh;
            // Every three triangle indices form one triangle, drawn as its three edges with six
            // vertices, so an edge shared by two triangles is drawn twice.
            for (int j = 0; j < mesh.triangles.Length; j += 3) {
                GL.Vertex(mesh.vertices[mesh.triangles[j]]);
                GL.Vertex(mesh.vertices[mesh.triangles[j + 1]]);

                GL.Vertex(mesh.vertices[mesh.triangles[j + 1]]);
                GL.Vertex(mesh.vertices[mesh.triangles[j + 2]]);

                GL.Vertex(mesh.vertices[mesh.triangles[j + 2]]);
                GL.Vertex(mesh.vertices[mesh.triangles[j]]);
            }

            GL.End();
            GL.PopMatrix();
        }
   }
}

public class TrihedronGizmos : IconGizmos
{
    /// <summary>
    /// Sets the inherited icon file name that OnDrawGizmos passes to Gizmos.DrawIcon.
    /// </summary>
    private TrihedronGizmos()
    {
        nameOfIcon = "Trihedron.png";
    }

    void Start()
    {

    }

    void OnDrawGizmos()
    {
        // An empty name skips drawing; the third argument lets the icon scale with distance.
        if (nameOfIcon.Length > 0)
        {
            Gizmos.DrawIcon(transform.position, nameOfIcon, true);
        }
    }
}
