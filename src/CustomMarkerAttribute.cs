/*
 * Declares a parameterless attribute carrying no data, itself marked with Marker.
 */
using System;

[Marker]
internal sealed class CustomMarkerAttribute : Attribute
{
    public CustomMarkerAttribute()
    {
    }
}
