/*
 * Stores public per-object settings that the Unity inspector can edit; the class only declares
 * fields and has no methods or behaviour.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class Foliage : MonoBehaviour
{
    public float minScale;
    public float maxScale;
    public bool shore;
    public List<int> themes;
	public MeshRenderer mr;
	public List<Material> materials = new List<Material>();
	public List<Material> transparentMaterials = new List<Material>();
	public float transparencyTimer = 0.2f;
}
