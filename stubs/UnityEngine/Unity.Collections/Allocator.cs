// Stand-in for Unity.Collections.Allocator: how long a native buffer lives.
namespace Unity.Collections
{
    public enum Allocator
    {
        Temp
    }
}
