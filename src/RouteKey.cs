/// <summary>
/// Empty class with no members, data or behaviour.
/// </summary>
public class RouteKey
{
}
