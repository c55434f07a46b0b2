/*
 * Marker attribute with no data, allowed only on methods.
 */
using System;

namespace drarilia
{
	[AttributeUsage(AttributeTargets.Method)]
	public class Button : Attribute
	{
	}
}
