public class RouteKey
{
}
