// Stand-ins for the mesh-combining and animated-water plug-in components: nothing is drawn, so they hold state only.
using UnityEngine;

public class SimpleMeshCombine : MonoBehaviour
{
    public void CombineMeshes(bool combine) { }
}

public class SimpleMeshColliderCombine : MonoBehaviour
{
    public void CombineMeshes() { }
}

public class LowPolyWater : MonoBehaviour
{
    public float waveScale;
}
