using UnityEngine;

// A life bar: the child "Fill" is scaled to value / maxValue and the TextMeshes show the value.
public class BarManager : MonoBehaviour
{
    public float maxValue;
    public float value;
    public TextMesh[] textMeshes = new TextMesh[0];

    void Update()
    {
        var fill = transform.Find("Fill");
        if (fill != null && maxValue > 0)
        {
            var scale = fill.localScale;
            scale.x = Mathf.Max(0f, value) / maxValue;
            fill.localScale = scale;
        }
        foreach (var textMesh in textMeshes)
        {
            textMesh.text = Mathf.CeilToInt(value).ToString();
        }
    }
}
