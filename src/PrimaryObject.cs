/*
 * Marker attribute for classes only; it carries no data.
 */
using System;

[AttributeUsage(AttributeTargets.Class)]
public class PrimaryObject: Attribute
{
    public PrimaryObject()
    {

    }
}
