/*
 * On Start, puts every MeshRenderer on this object and its children into the sorting layer named
 * by layer.
 */
using UnityEngine;

public class LayerManager : MonoBehaviour
{
    public string layer;

    private void Start()
    {
        MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>();
        foreach (var rend in renderers)
        {
            rend.sortingLayerName = layer;
        }
    }
}
