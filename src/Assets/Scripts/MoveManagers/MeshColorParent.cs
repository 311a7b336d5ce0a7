using UnityEngine;

// Gives one colour to every sprite under it (a dragon part, a fading speaker).
public class MeshColorParent : MonoBehaviour
{
    private Color _color = Color.white;

    /// <summary>
    /// The getter returns the stored colour, not what the sprites currently show.
    /// </summary>
    public Color color
    {
        get { return _color; }
        set
        {
            _color = value;
            // Inactive children are included, so sprites enabled later already carry the colour.
            foreach (var sprite in GetComponentsInChildren<SpriteRenderer>(true))
            {
                sprite.color = value;
            }
        }
    }
}
