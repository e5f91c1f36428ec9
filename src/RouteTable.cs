/*
 * A tree node keyed by PathSegment. Children maps a segment to a nested RouteTable, and Routes
 * maps a segment to a dictionary from RouteKey to a string. Both dictionaries are created on first
 * read, so the getters never return null.
 */
using System.Collections.Generic;

public class RouteTable
{
    private Dictionary<PathSegment, RouteTable> _children;
    private Dictionary<PathSegment, Dictionary<RouteKey, string>> _routes;
    
    /// <summary>
    /// Shares _routes with the Routes property, so both return the same dictionary instance.
    /// </summary>
    public Dictionary<PathSegment, Dictionary<RouteKey, string>> GetRoutes()
    {
        if (_routes == null)
        {
            _routes = new Dictionary<PathSegment, Dictionary<RouteKey, string>>();
        }
        
        return _routes;
    }

    public Dictionary<PathSegment, Dictionary<RouteKey, string>> Routes
    {
        get
        {
            if (_routes == null)
            {
                _routes = new Dictionary<PathSegment, Dictionary<RouteKey, string>>();
            }
            
            return _routes;
        }
        // If null is assigned here, the next read replaces it with a new, empty dictionary.
        set => _routes = value;
    }

    public Dictionary<PathSegment, RouteTable> Children
    {
        get
        {
            if (_children == null)
            {
                _children = new Dictionary<PathSegment, RouteTable>();
            }

            return _children;
        }
    }
}
