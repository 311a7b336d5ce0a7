using System;
using UnityEngine;

public class FadeIn : MonoBehaviour
{
    public float fadeSpeed;
    public Action callBack;

    private float _a;
    private MeshColorParent[] _meshes;

    private void Start()
    {
        _meshes = GetComponentsInChildren<MeshColorParent>(true);
        if (_meshes?.Length > 0)
        {
            _a = 0;
            SetMeshColor(_a);
        }
        else
        {
            Destroy(this);
        }
    }

    private void Update()
    {
        _a = Math.Min(1, _a + fadeSpeed / 100);
        SetMeshColor(_a);
        if (_a >= 1)
        {
            callBack();
            Destroy(this);
        }
    }

    private void SetMeshColor(float a)
    {
        foreach (var mesh in _meshes)
        {
            var color = mesh.color;
            color.a = a;
            mesh.color = color;
        }
    }
}
