/// <summary>
/// Shield item variant whose only change is reporting Purple as its Type.
/// </summary>
public class PurpleShieldItem : WhiteShieldItem
{
    protected override GameManager.TYPE Type
    {
        get { return GameManager.TYPE.Purple; }
    }
}
