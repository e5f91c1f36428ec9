/*
 * Checks NodePath equality, hashing, text form and sort order over keys that mix strings and
 * integers. It also checks how a RouteTable nests child tables and the route maps kept for each
 * segment. Path builds a NodePath from raw keys by wrapping each one in a PathSegment.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class RouteTableTests
{
    private static NodePath Path(params object[] keys)
    {
        return NodePath.FromSegments(keys.Select(k => new PathSegment(k)).ToArray());
    }

    [Fact]
    public void NodePathsCompareByTheirKeys()
    {
        NodePath menu = Path("menu", "pause", 2);
        // The first key is a separate string instance with the same characters, so equality and
        // hashing must go by key value rather than by reference.
        NodePath sameKeys = NodePath.CreateFromSegments(new[] { new PathSegment(new string("menu".ToCharArray())), new PathSegment("pause"), new PathSegment(2) });

        // String keys are joined with "->", and an integer key appears in brackets after the key
        // before it.
        Assert.Equal("menu->pause[2]", menu.ToString());
        Assert.True(menu.Equals(sameKeys));
        Assert.Equal(menu.GetHashCode(), sameKeys.GetHashCode());
        Assert.False(menu.Equals(Path("menu", "pause", 3)));
        Assert.False(menu.Equals(Path("menu", "pause")));
        Assert.Equal("<empty>", NodePath.Empty.ToString());
        // default(NodePath) equals Empty, so an unset path behaves as the empty one.
        Assert.True(NodePath.Empty.Equals(default(NodePath)));
    }

    [Fact]
    public void NodePathsSortByKeysThenShorterFirst()
    {
        List<NodePath> paths = new List<NodePath> { Path("b"), Path("a", "z"), Path("a"), NodePath.Empty, Path("a", "b") };

        paths.Sort();

        Assert.Equal(new[] { "<empty>", "a", "a->b", "a->z", "b" }, paths.Select(p => p.ToString()));
        // Comparing against an object that is not a NodePath returns -1 instead of throwing.
        Assert.Equal(-1, Path("a").CompareTo((object)"a"));
    }

    [Fact]
    public void RouteTableHoldsChildTablesAndRoutes()
    {
        RouteTable root = new RouteTable();
        PathSegment gameplay = new PathSegment("gameplay");
        RouteKey strum = new RouteKey();
        root.Children[gameplay] = new RouteTable();
        root.Children[new PathSegment("gameplay")].GetRoutes()[new PathSegment(0)] = new Dictionary<RouteKey, string> { { strum, "Strum Down" } };

        // GetRoutes returns the same map as Routes, so entries added through one show through the
        // other. A new segment built from the same string finds the child stored under gameplay.
        Assert.Same(root.Children[gameplay].Routes, root.Children[gameplay].GetRoutes());
        Assert.Equal("Strum Down", root.Children[gameplay].Routes[new PathSegment(0)][strum]);
        Assert.Empty(root.Routes);
    }
}
