/*
 * An attribute with no members, so it carries no data beyond its presence.
 */
using System;

sealed class MarkerAttribute : Attribute
{
}
