/*
 * Fades every MeshColorParent under this object, including inactive ones, from transparent to
 * opaque. It then invokes callBack and removes itself.
 */
using System;
using UnityEngine;

public class FadeIn : MonoBehaviour
{
    public float fadeSpeed;
    public Action callBack;

    private float _alpha;
    private MeshColorParent[] _meshes;

    private void Start()
    {
        _meshes = GetComponentsInChildren<MeshColorParent>(true);
        if (_meshes?.Length > 0)
        {
            _alpha = 0;
            SetMeshColor(_alpha);
        }
        else
        {
            // With no meshes to fade, the component removes itself without invoking callBack.
            Destroy(this);
        }
    }

    private void Update()
    {
        // Alpha rises by fadeSpeed/100 each frame and is capped at 1. A fadeSpeed of 5 finishes in
        // 20 frames.
        _alpha = Math.Min(1, _alpha + fadeSpeed / 100);
        SetMeshColor(_alpha);
        if (_alpha >= 1)
        {
            callBack();
            Destroy(this);
        }
    }

    private void SetMeshColor(float alpha)
    {
        foreach (var mesh in _meshes)
        {
            var color = mesh.color;
            color.a = alpha;
            mesh.color = color;
        }
    }
}
