/// <summary>
/// Shield item variant whose only change is reporting Yellow as its Type.
/// </summary>
public class YellowShieldItem : WhiteShieldItem
{
    protected override GameManager.TYPE Type
    {
        get { return GameManager.TYPE.Yellow; }
    }
}
