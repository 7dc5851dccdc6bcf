/*
 * Empty attribute class that is itself marked with [Marker].
 */
using System;

[Marker]
internal sealed class MarkerAttribute : Attribute
{
}
