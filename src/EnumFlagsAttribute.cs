using System;

/// <summary>
/// Marks a [Flags] enum field so the inspector lets several values be ticked at once; the value
/// is an ordinary bit mask, read with FlagsHelper.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class EnumFlagsAttribute : Attribute
{
}
