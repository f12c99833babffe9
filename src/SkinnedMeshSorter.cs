/*
 * Merges every skinned mesh renderer under this object into one skinned mesh whose triangles are
 * ordered by depth. Start calls Init, which runs only once. Init parks the disabled originals
 * under an inactive child root. SortMesh then averages each original's farthest vertex through its
 * bones and sorts the originals by that value. It then concatenates their vertices, UVs, triangles
 * and bone weights into a new mesh with a shared bone list and gives it to an active child
 * renderer.
 */
using System.Linq;
using UnityEngine;

public class SkinnedMeshSorter : MonoBehaviour
{
    /// <summary>
    /// Applied only when SortMesh has to create the merged object, so set it before Start runs
    /// Init.
    /// </summary>
    public int layer
    {
        set;
        get;
    }
    /// <summary>
    /// One entry per original renderer; stays null when Init finds fewer than two, which makes
    /// SortMesh do nothing.
    /// </summary>
    MeshInfo[] meshInfo;
    bool bInit = false;
    GameObject originalMeshRoot;

    void Awake()
    {
        gameObject.transform.localEulerAngles = new Vector3(0, 180, 0);
        bInit = false;
        originalMeshRoot = new GameObject("OriginalMeshRoot");
        originalMeshRoot.transform.localPosition = Vector3.zero;
        originalMeshRoot.transform.parent = transform;
        // Kept inactive so the renderers parked under it neither draw nor turn up in the later
        // active-only child searches.
        originalMeshRoot.SetActive(false);
    }
    // Use this for initialization
    void Start()
    {
        Init();
    }

    public void Init()
    {
        //多重初期化防止
        if (bInit)
        {
            return;
        }
        bInit = true;

        //SkinnedMeshRendererが1つ以下ならソートするまでもない
        SkinnedMeshRenderer[] sks = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
        // With zero or one renderer nothing is moved and meshInfo stays null.
        if (sks.Length <= 1)
        {
            return;
        }

        meshInfo = new MeshInfo[sks.Length];
        for (int cnt = 0; cnt < sks.Length; cnt++)
        {
            meshInfo[cnt] = new MeshInfo();
            // Each original is disabled, deactivated and reparented under the inactive root, so
            // only the merged mesh draws.
            sks[cnt].enabled = false;
            sks[cnt].gameObject.SetActive(false);
            sks[cnt].transform.parent = originalMeshRoot.transform;
            meshInfo[cnt].renderer = sks[cnt];
        }

        SortMesh();

        //カメラ方向を向いておらず、かつpositionが狂っていると当たり判定がおかしくなるので座標調整をする
        SkinnedMeshRenderer render = gameObject.GetComponentInChildren<SkinnedMeshRenderer>();
        // Relies on SortMesh having left an active child renderer, whose mesh's local bounds
        // centre supplies the new local z.
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, render.localBounds.center.z);
    }
    public void SortMesh()
    {
        if (meshInfo == null)
        {
            //初期化に失敗したな…
            return;
        }

        foreach (MeshInfo info in meshInfo)
        {
            // A mesh without vertices keeps z at 0 and is still merged below.
            if (info.renderer.sharedMesh.vertices == null || info.renderer.sharedMesh.vertices.Length <= 0)
            {
                continue;

            }
            //メッシュの一番奥を探す
            Vector3 farVect = Vector3.zero;
            // Starts below any real depth, so the loop keeps the vertex with the greatest local z,
            // the first one winning ties.
            farVect.z = -99999.9f;
            foreach (Vector3 vertex in info.renderer.sharedMesh.vertices)
            {
                if (farVect.z < vertex.z)
                {
                    farVect = vertex;
                }
            }
            //頂点の影響を受けているボーンを全て参照し、一番奥を求める
            //この時、一番奥の頂点はかえって手前に近づく場合があるので
            //すべてのボーンで計算し、距離の平均値で比較するようにしておく
            int cntBone = 0;
            info.z = 0;
            foreach (Transform bone in info.renderer.bones)
            {
                // Sums that vertex's world z as placed by each bone; e.g. two bones giving 1.0 and
                // 3.0 average to 2.0 below.
                info.z += bone.localToWorldMatrix.MultiplyPoint(farVect).z;
                cntBone++;
            }
            if (cntBone > 0)
            {
                info.z /= cntBone;
            }
        }
        //奥行き順でソートする
        meshInfo = meshInfo.OrderByDescending(p => p.z).ToArray();

        // Only active renderers are found, so the parked originals are skipped and a merged child
        // from an earlier call is reused.
        SkinnedMeshRenderer basicMeshRend = gameObject.GetComponentInChildren<SkinnedMeshRenderer>();
        if (null == basicMeshRend)
        {
            GameObject basicMesh = new GameObject(gameObject.name + "_Mesh");
            {
                basicMesh.transform.parent = transform;
                basicMesh.transform.localPosition = Vector3.zero;
                basicMesh.transform.localEulerAngles = Vector3.zero;
                basicMesh.layer = layer;
            }

            basicMeshRend = basicMesh.AddComponent<SkinnedMeshRenderer>();
        }

        System.Collections.Generic.List<Vector3> vertexList = new System.Collections.Generic.List<Vector3>();
        System.Collections.Generic.List<Vector2> uvList = new System.Collections.Generic.List<Vector2>();
        System.Collections.Generic.List<int> triList = new System.Collections.Generic.List<int>();
        System.Collections.Generic.List<Transform> bones = new System.Collections.Generic.List<Transform>();
        System.Collections.Generic.List<BoneWeight> boneWeights = new System.Collections.Generic.List<BoneWeight>();
        System.Collections.Generic.List<Matrix4x4> bindposes = new System.Collections.Generic.List<Matrix4x4>();
        foreach (MeshInfo info in meshInfo)
        {
            System.Collections.Generic.List<int> tmpTriList = new System.Collections.Generic.List<int>();
            System.Collections.Generic.List<BoneWeight> tmpboneWeights = new System.Collections.Generic.List<BoneWeight>();

            Mesh mesh = info.renderer.sharedMesh;

            //頂点番号は階層で異なるため、あわせて修正
            foreach (int tri in mesh.triangles)
            {
                // e.g. if earlier meshes added 120 vertices, index 7 of this mesh becomes 127;
                // vertexList grows only after this loop.
                tmpTriList.Add(tri + vertexList.Count);
            }
            //ソートをしているので、ボーンの番号は割り当て直しが必要
            foreach (BoneWeight bw in mesh.boneWeights)
            {
                BoneWeight tmp = bw;
                // Only slots with a positive weight are remapped from the source renderer's bone
                // order into the shared list.
                if (tmp.weight0 > 0)
                {
                    tmp.boneIndex0 = GetRegisteredBoneIndex(bones, info.renderer.bones[bw.boneIndex0], bindposes, mesh.bindposes[bw.boneIndex0]);
                }
                if (tmp.weight1 > 0)
                {
                    tmp.boneIndex1 = GetRegisteredBoneIndex(bones, info.renderer.bones[bw.boneIndex1], bindposes, mesh.bindposes[bw.boneIndex1]);
                }
                if (tmp.weight2 > 0)
                {
                    tmp.boneIndex2 = GetRegisteredBoneIndex(bones, info.renderer.bones[bw.boneIndex2], bindposes, mesh.bindposes[bw.boneIndex2]);
                }
                if (tmp.weight3 > 0)
                {
                    tmp.boneIndex3 = GetRegisteredBoneIndex(bones, info.renderer.bones[bw.boneIndex3], bindposes, mesh.bindposes[bw.boneIndex3]);
                }
                tmpboneWeights.Add(tmp);
            }
            vertexList.AddRange(mesh.vertices);
            uvList.AddRange(mesh.uv);
            triList.AddRange(tmpTriList);
            boneWeights.AddRange(tmpboneWeights);
        }

        Mesh newMesh = new Mesh();
        newMesh.name = gameObject.name + "_sortedmesh";
        newMesh.vertices = vertexList.ToArray();
        newMesh.uv = uvList.ToArray();
        newMesh.triangles = triList.ToArray();
        newMesh.boneWeights = boneWeights.ToArray();
        // bindposes grows in step with bones inside GetRegisteredBoneIndex, so entry i of each
        // belongs to the same bone.
        newMesh.bindposes = bindposes.ToArray();
        basicMeshRend.sharedMesh = newMesh;
        // The whole merged mesh draws with one material, taken from the first renderer after
        // sorting.
        basicMeshRend.sharedMaterial = meshInfo[0].renderer.sharedMaterial;
        basicMeshRend.bones = bones.ToArray();
        basicMeshRend.castShadows = false;
        basicMeshRend.receiveShadows = false;
    }

    /// <summary>
    /// Matches by name only: a later bone with an already registered name maps to the first one and
    /// its bindpose is dropped, while an unseen bone is appended with its bindpose, keeping both
    /// lists the same length.
    /// </summary>
    private int GetRegisteredBoneIndex(System.Collections.Generic.List<Transform> bones, Transform baseBone, System.Collections.Generic.List<Matrix4x4> binds, Matrix4x4 baseBindpose)
    {
        for (int i = 0, iMax = bones.Count; i < iMax; i++)
        {
            if (bones[i].name == baseBone.name)
            {
                return i;
            }
        }

        bones.Add(baseBone);
        binds.Add(baseBindpose);

        return bones.Count - 1;
    }

    /// <summary>
    /// Pairs an original renderer with its sort key, the averaged world z of its farthest vertex.
    /// </summary>
    private class MeshInfo
    {
        public SkinnedMeshRenderer renderer;
        public float z;
    }
}
