/*
 * Field marker with no data or behaviour of its own.
 */
using System;

[AttributeUsage(AttributeTargets.Field)]
public class PreviewSpriteAttribute : Attribute
{
}
