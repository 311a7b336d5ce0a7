/// <summary>
///  Base type for all xpscrolls
/// </summary>
public class WhiteXPScrollItem : PlayerItem
{
    /// <summary>
    /// Colour of the scroll: None for the white base, while each subclass below overrides it with
    /// exactly one colour.
    /// </summary>
    protected virtual GameManager.TYPE Type { get { return GameManager.TYPE.None; } }

    protected override bool TriggerEffect()
    {
        return false;
    }
}

/// <summary>
/// Each scroll below inherits TriggerEffect unchanged and differs from the base only in the Type it
/// reports.
/// </summary>
public class RedXPScrollItem : WhiteXPScrollItem
{
    protected override GameManager.TYPE Type
    {
        get { return GameManager.TYPE.Red; }
    }
}

public class BlueXPScrollItem : WhiteXPScrollItem
{
    protected override GameManager.TYPE Type
    {
        get { return GameManager.TYPE.Blue; }
    }
}

public class PurpleXPScrollItem : WhiteXPScrollItem
{
    protected override GameManager.TYPE Type
    {
        get { return GameManager.TYPE.Purple; }
    }
}

public class GreenXPScrollItem : WhiteXPScrollItem
{
    protected override GameManager.TYPE Type
    {
        get { return GameManager.TYPE.Green; }
    }
}

/// <summary>
/// Yellow variant, built the same way as the four colours above.
/// </summary>
public class YellowXPScrollItem : WhiteXPScrollItem
{
    protected override GameManager.TYPE Type
    {
        get { return GameManager.TYPE.Yellow; }
    }
}
