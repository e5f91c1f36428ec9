/*
 * One step in a path, keyed by any object. Equality and hashing follow the key, and a null key
 * equals null and hashes to 0; strings print bare and other keys print in brackets, e.g. "[3]".
 */
using System;

public struct PathSegment : IEquatable<PathSegment>
{
    public object key;

    public PathSegment(object key)
    {
        this.key = key;
    }

    public bool Equals(PathSegment other)
    {
        return Equals(key, other.key);
    }

    public override bool Equals(object obj)
    {
        return obj is PathSegment other && Equals(other);
    }

    public override int GetHashCode()
    {
        return key?.GetHashCode() ?? 0;
    }

    public override string ToString()
    {
        return key is string name ? name : "[" + key + "]";
    }
}
