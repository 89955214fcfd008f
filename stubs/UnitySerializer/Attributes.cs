// Stand-in for Unity Serializer's attributes and IDeserialized: what is (not) written, and the call after reading.
using System;

// [DoNotSerialize] and [DoNotSerializeAttribute] both name this class (a second class DoNotSerializeAttributeAttribute would make them ambiguous).
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public class DoNotSerializeAttribute : Attribute
{
}

// Marks a non-public field that is written anyway.
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public class SerializeThisAttribute : Attribute
{
}

public interface IDeserialized
{
	void Deserialized();
}
