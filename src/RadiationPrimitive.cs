using UnityEngine;

/// <summary>
/// 放射状の光 (日差し) のメッシュ. Sunlight がその描画の色をゆらす.
/// </summary>
[RequireComponent(typeof(MeshRenderer))]
public class RadiationPrimitive : MonoBehaviour
{
}
