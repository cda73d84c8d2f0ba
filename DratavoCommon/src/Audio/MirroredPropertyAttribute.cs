using System;

namespace Dratavo.Common
{
	/// <summary>Marks a property whose value is mirrored to the other side (a copy of the object kept elsewhere).</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class MirroredPropertyAttribute : Attribute
	{
	}
}
