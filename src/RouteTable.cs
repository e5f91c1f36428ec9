using System.Collections.Generic;

public class RouteTable
{
    private Dictionary<PathSegment, RouteTable> _mapClientKeyToFlowManager;
    private Dictionary<PathSegment, Dictionary<RouteKey, string>> _mapActionToButtonKey;
    
    public Dictionary<PathSegment, Dictionary<RouteKey, string>> GetRoutes()
    {
        if (_mapActionToButtonKey == null)
        {
            _mapActionToButtonKey = new Dictionary<PathSegment, Dictionary<RouteKey, string>>();
        }
        
        return _mapActionToButtonKey;
    }

    public Dictionary<PathSegment, Dictionary<RouteKey, string>> Routes
    {
        get
        {
            if (_mapActionToButtonKey == null)
            {
                _mapActionToButtonKey = new Dictionary<PathSegment, Dictionary<RouteKey, string>>();
            }
            
            return _mapActionToButtonKey;
        }
        set => _mapActionToButtonKey = value;
    }

    public Dictionary<PathSegment, RouteTable> Children
    {
        get
        {
            if (_mapClientKeyToFlowManager == null)
            {
                _mapClientKeyToFlowManager = new Dictionary<PathSegment, RouteTable>();
            }

            return _mapClientKeyToFlowManager;
        }
    }
}
