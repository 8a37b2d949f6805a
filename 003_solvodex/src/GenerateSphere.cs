/*
 * Builds a mesh at Start and writes it into this object's MeshFilter: a full sphere, a half sphere
 * with plain UVs, or a half sphere whose UVs follow a fisheye mapping. Both builders place
 * vertices on a radius-100 grid of 71 latitude rows, then list two triangles for each grid cell.
 * uScale and vScale scale the plain UVs and are read only during Start.
 */
using UnityEngine;
using solvodex;

public class GenerateSphere : MonoBehaviour
{
    public enum SphereType
    {
        Sphere = 0,
        HemiSphere = 1,
        FishEye = 2,
    }

    public SphereType sphereType;

    private const float M_PI = 3.14156f;
    public float uScale = 1.0f;
    public float vScale = 1.0f;

    void Start()
    {
        if (sphereType == SphereType.HemiSphere)
        {
            DrawHemiShpere(false);
        }
        else if (sphereType == SphereType.FishEye)
        {
            DrawHemiShpere(true);
        }
        else  if (sphereType == SphereType.Sphere)
        {
            DrawSphere();
        }
    }

    void DrawHemiShpere(bool isFishEyeMode = false)
    {
        // filter.mesh returns this object's own mesh instance, which the assignments below
        // overwrite.
        MeshFilter filter = (MeshFilter)transform.GetComponent(typeof(MeshFilter));

        Mesh mesh = filter.mesh;

        // 65 columns by 71 rows gives 4615 vertices.
        Vector3[] vertices = new Vector3[(64 + 1) * 71];
        Vector2[] uvs = new Vector2[(64 + 1) * 71];

        int iIndex = 0;
        for (int y = 0; y <= 70; ++y)
        {
            float _v;

            // Rows are spaced unevenly in v, giving denser rings near both poles. Rows 0–3 step by
            // 1/256 (0 to 3/256), rows 4–66 by 1/64 (1/64 to 63/64), and rows 67–70 by 1/256 again
            // (63.25/64 to 1).
            if (y <= 3)
            {
                _v = (float)y / 4.0f / 64.0f;
            }
            else if (y >= 67)
            {
                _v = (float)(63 + ((y - 66) / 4.0f)) / 64.0f;
            }
            else
            {
                _v = (float)(y - 3) / 64.0f;
            }


            float _ry = (_v - 0.5f) * M_PI; //[-pi/2, pi/2]
            float _ryCos = Mathf.Cos(_ry);
            for (int x = 0; x <= 64; ++x)
            {
                float _u = (float)x / 64.0f;

                // u spans half a turn and sin(_rx) is never negative, so every vertex has x ≥ 0.
                float _rx = _u * M_PI; //[0, pi]

                iIndex = y * (64 + 1) + x;
                vertices[iIndex].z = 100 * Mathf.Cos(_rx) * _ryCos;
                vertices[iIndex].x = 100 * Mathf.Sin(_rx) * _ryCos;
                vertices[iIndex].y = 100 * Mathf.Sin(_ry);

                // Both UV paths flip u and v; the fisheye path ignores uScale and vScale.
                if (isFishEyeMode)
                    GetFisheyeCoordinateMapping(1.0f - _u, 1.0f - _v, out uvs[iIndex].x, out uvs[iIndex].y);
                else
                {
                    uvs[iIndex].x = (1.0f - _u) * uScale;
                    uvs[iIndex].y = (1.0f - _v) * vScale;

                }
            }
        }
        // 64 × 70 cells with two triangles each gives 26880 indices.
        int num = 64 * 70 * 6;
        int[] indices = new int[num];
        int j = 0;

        for (int x = 0; x < 64; ++x)
        {
            for (int y = 0; y < 70; ++y)
            {
                // Each cell yields (top-left, top-right, bottom-left) and (bottom-left, top-right,
                // bottom-right), where bottom means the next row.
                indices[j + 0] = y * (64 + 1) + x;
                indices[j + 1] = y * (64 + 1) + x + 1;
                indices[j + 2] = (y + 1) * (64 + 1) + x;
                indices[j + 3] = (y + 1) * (64 + 1) + x;
                indices[j + 4] = y * (64 + 1) + x + 1;
                indices[j + 5] = (y + 1) * (64 + 1) + x + 1;

                j += 6;
            }
        }


        // Vertices are set before triangles, so every index, up to 4614, refers to an existing
        // vertex.
        mesh.vertices = vertices;
        mesh.uv = uvs;

        mesh.triangles = indices;
    }

    void DrawSphere()
    {
        MeshFilter filter = (MeshFilter)transform.GetComponent(typeof(MeshFilter));

        Mesh mesh = filter.mesh;

        // 129 columns by 71 rows gives 9159 vertices; the extra column closes the seam.
        Vector3[] vertices = new Vector3[71 * (128 + 1)];
        Vector2[] uvs = new Vector2[71 * (128 + 1)];

        int iIndex = 0;
        for (int y = 0; y <= 70; ++y)
        {
            float _v;

            if (y <= 3)
            {
                _v = (float)y / 4.0f / 64.0f;
            }
            else if (y >= 67)
            {
                _v = (float)(63 + ((y - 66) / 4.0f)) / 64.0f;
            }
            else
            {
                _v = (float)(y - 3) / 64.0f;
            }


            float _ry = (_v - 0.5f) * M_PI; //[-pi/2, pi/2]
            float _ryCos = Mathf.Cos(_ry);
            for (int x = 0; x <= 128; ++x)
            {
                float _u = (float)x / 128.0f;

                // _rx covers one full turn, starting half a turn around.
                float _rx = (0.5f + _u) * M_PI * 2;

                iIndex = y * (128 + 1) + x;

                // The last column copies the first column's position, so the seam has two vertices
                // at the same point, with u values 1 and 0 after flipping.
                if (x == 128)
                {
                    vertices[iIndex].x = vertices[y * (128 + 1)].x;
                    vertices[iIndex].y = vertices[y * (128 + 1)].y;
                    vertices[iIndex].z = vertices[y * (128 + 1)].z;
                }
                else
                {
                    vertices[iIndex].x = 100 * Mathf.Cos(_rx) * _ryCos;
                    vertices[iIndex].y = 100 * Mathf.Sin(_rx) * _ryCos;
                    // Unlike the hemisphere, the poles here lie on the z axis.
                    vertices[iIndex].z = 100 * Mathf.Sin(_ry);
                }
                // Each pole row collapses to one point, so its u is fixed at 0.5.
                if (y == 0 || y == 70)
                    uvs[iIndex].x = 0.5f;
                else
                    uvs[iIndex].x = (1.0f - _u) * uScale;
                uvs[iIndex].y = (1.0f - _v) * vScale; ;
            }
        }

        int num = 128 * 70 * 6;
        int[] indices = new int[num];
        int j = 0;

        for (int x = 0; x < 128; ++x)
        {
            for (int y = 0; y < 70; ++y)
            {
                indices[j + 0] = y * (128 + 1) + x;
                indices[j + 1] = y * (128 + 1) + x + 1;
                indices[j + 2] = (y + 1) * (128 + 1) + x;
                indices[j + 3] = (y + 1) * (128 + 1) + x;
                indices[j + 4] = y * (128 + 1) + x + 1;
                indices[j + 5] = (y + 1) * (128 + 1) + x + 1;

                j += 6;
            }
        }

        mesh.vertices = vertices;

        mesh.uv = uvs;
        mesh.triangles = indices;
    }

    /// <summary>
    /// Maps a point of an equirectangular half sphere to a fisheye image. Example: input (0.5, 0.5)
    /// gives the direction x 1, y 0, z 0, an angle of 0, r 0 and output (0.5, 0.5). Input (1, 0.5)
    /// gives y 1, an angle of π/2 from +x, r 0.5 and output (1, 0.5). So a point 90° off the axis
    /// lands on the edge of the circle inscribed in the unit square.
    /// </summary>
    void GetFisheyeCoordinateMapping(float in_u, float in_v, out float out_u, out float out_v)
    {
        float lon, lat;     //current longitude and latitude

        lon = Mathf.PI * (in_u - 0.5f);
        lat = Mathf.PI * (in_v - 0.5f);

        float y, x, z, phi, theta, r;
        //lat, lon to X, Y, Z, r of the 360 equirectangular sphere
        y = Mathf.Cos(lat) * Mathf.Sin(lon);
        x = Mathf.Cos(lat) * Mathf.Cos(lon);
        z = Mathf.Sin(lat);
        lon = Mathf.Atan2(z, y);
        // lat is now the angle from the +x axis (0 to π) and lon the direction around it; r grows
        // linearly with that angle.
        lat = Mathf.Atan2(Mathf.Sqrt(y * y + z * z), x);
        r = lat / Mathf.PI;	//for the fisheye lens model

        out_u = 0.5f + r * Mathf.Cos(lon);
        out_v = 0.5f + r * Mathf.Sin(lon);
    }
}
