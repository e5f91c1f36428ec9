using System;

// Marks a ServerListMenu method that a column's sort button calls.
[AttributeUsage(AttributeTargets.Method)]
public class SortButtonAttribute : Attribute
{
}
