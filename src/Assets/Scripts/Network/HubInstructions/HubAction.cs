/// <summary>
/// Pairs an action name with an untyped parameter object.
/// </summary>
public class HubAction
{
    public string Name { get; set; }
    public object Param { get; set; }
}
