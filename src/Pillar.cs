/*
 * Exposes one box collider field, editable in the inspector, with no behaviour.
 */
using UnityEngine;
using DG.Tweening;

public class Pillar : MonoBehaviour {

    public BoxCollider boundingBox;

}
