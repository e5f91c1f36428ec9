/*
 * A marker attribute with no data that can only be put on methods.
 */
using System;

[AttributeUsage(AttributeTargets.Method)]
public class SortButtonAttribute : Attribute
{
}
