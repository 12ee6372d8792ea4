/*
 * Typed public and untyped internal delegates for custom JSON export and import, plus per-member
 * reflection metadata holding a field flag and a type.
 */
using System;
using System.Reflection;

namespace LitJson
{
	public delegate void ExporterFunc<T> (T obj, JsonWriter writer);
	internal delegate void ExporterFunc (object obj, JsonWriter writer);

	public delegate TValue ImporterFunc<TJson, TValue> (TJson input);
	internal delegate object ImporterFunc (object input);

	internal struct PropertyMetadata
	{
		public MemberInfo Info;
		public bool       IsField;
		public Type       Type;
	}
}
