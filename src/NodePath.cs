using System;
using System.Linq;
using System.Text;

public struct NodePath : IComparable, IEquatable<NodePath>, IComparable<NodePath>
{
    /// <summary>
    /// Default value with null Segments; every member treats it the same as a zero-length path.
    /// </summary>
    public static readonly NodePath Empty;
    
    private PathSegment[] _pathSequence;
    
    /// <summary>
    /// Filled on the first GetHashCode and never cleared; Segments is only assigned in the factory
    /// methods.
    /// </summary>
    private int? _hashCache;

    public static NodePath FromSegments(PathSegment[] segments)
    {
        return new NodePath { Segments = segments };
    }
    
    public override int GetHashCode()
    {
        if (_hashCache == null)
        {
            // null or empty is fairly unlikely to occur by coincidence
            if (_pathSequence == null || _pathSequence.Count() < 1)
            {
                // Null and zero-length paths share this hash, matching Equals, which treats both
                // as zero segments.
                _hashCache = -1;
            }
            else
            {
                _hashCache = _pathSequence
                    .Select(nd => nd.ToString())
                    .Aggregate((f, s) => f + s)
                    .GetHashCode();
            }
        }

        return _hashCache.Value;
    }
    
    public PathSegment[] Segments { get => _pathSequence; private set => _pathSequence = value; }

    public override string ToString()
    {
        if (_pathSequence == null || _pathSequence.Count() < 1)
        {
            return "<empty>";
        }
        
        var sb = new StringBuilder(_pathSequence.First().ToString());
        foreach (var next in _pathSequence.Skip(1))
        {
            // Only string keys get the "->" separator; other keys are appended directly to the
            // previous segment.
            if (next.key is string)
            {
                sb.Append("->");
            }
            sb.Append(next.ToString());
        }

        return sb.ToString();
    }

    public int CompareTo(NodePath other)
    {
        // Segments are ordered by their string form, then by count. Example: a 3-segment path that
        // matches the first 3 segments of a 5-segment path compares as -1.
        var compareCount = Math.Min(Segments?.Count() ?? 0, other.Segments?.Count() ?? 0);
        for (var iter = 0; iter < compareCount; ++iter)
        {
            var compareResult = Segments[iter].ToString().CompareTo(other.Segments[iter].ToString());
            if (compareResult != 0)
            {
                return compareResult;
            }
        }
        
        // given two lists that are identical until the first <n> comparisons, the one that ran out first will be
        // sorted first in the result because we'll know it's smaller than the other given that it had the same
        // keys up until it ran out of keys to compare
        return Math.Min(Math.Max((Segments?.Count() ?? 0) - (other.Segments?.Count() ?? 0), -1), 1);
    }

    /// <summary>
    /// Keys are compared with object.Equals rather than by string form, and the segment counts must
    /// match.
    /// </summary>
    public bool Equals(NodePath other)
    {
        var compareCount = Math.Min(Segments?.Count() ?? 0, other.Segments?.Count() ?? 0);
        for (var iter = 0; iter < compareCount; ++iter)
        {
            if (!Equals(Segments[iter].key, other.Segments[iter].key))
            {
                return false;
            }
        }

        return (Segments?.Count() ?? 0) == (other.Segments?.Count() ?? 0);
    }

    public static NodePath CreateFromSegments(PathSegment[] segments)
    {
        return new NodePath { Segments = segments };
    }

    public int CompareTo(object obj)
    {
        // Any object of another type sorts before this path.
        if (obj.GetType() != typeof(NodePath))
        {
            return -1;
        }
        
        return CompareTo((NodePath)obj);
    }
}
