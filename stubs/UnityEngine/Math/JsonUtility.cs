// Stand-in for UnityEngine.JsonUtility (Unity engine, not available here): writes an object's public fields
// (and [SerializeField] private ones) as JSON, invariant culture.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine
{
	public static class JsonUtility
	{
		public static string ToJson(object obj) => ToJson(obj, false);

		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return "";
			StringBuilder sb = new StringBuilder();
			WriteObject(sb, obj, prettyPrint, 0);
			return sb.ToString();
		}

		static List<FieldInfo> SerializedFields(Type type)
		{
			List<Type> chain = new List<Type>();
			for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType) chain.Insert(0, t);
			List<FieldInfo> fields = new List<FieldInfo>();
			foreach (Type t in chain)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || !CanWrite(f.FieldType)) continue;
					if (!f.IsPublic && !HasAttribute(f, "UnityEngine.SerializeField")) continue;
					fields.Add(f);
				}
			}
			return fields;
		}

		// Skips what Unity leaves out too: delegates, interfaces, abstract types, dictionaries and other non-list collections.
		static bool CanWrite(Type type)
		{
			// This stub never checks for the [Serializable] attribute, so fields whose type is a
			// custom class or struct without it are still written, unlike Unity, which leaves such
			// fields out.
			if (type == typeof(string) || type.IsPrimitive || type.IsEnum || IsUnityObject(type)) return true;
			if (typeof(Delegate).IsAssignableFrom(type) || type.IsInterface || type.IsAbstract || type == typeof(object) || type.IsPointer) return false;
			// Multidimensional arrays, jagged arrays and lists of lists all pass this test and are
			// written (a multidimensional array comes out as one flat list), unlike Unity, which
			// does not serialize any of them.
			if (typeof(IList).IsAssignableFrom(type)) return type.IsArray || type.IsGenericType;
			return !typeof(IEnumerable).IsAssignableFrom(type);
		}

		static bool HasAttribute(FieldInfo f, string fullName)
		{
			foreach (object a in f.GetCustomAttributes(true)) if (a.GetType().FullName == fullName) return true;
			return false;
		}

		static bool IsUnityObject(Type type)
		{
			for (Type t = type; t != null; t = t.BaseType) if (t.FullName == "UnityEngine.Object") return true;
			return false;
		}

		static void NewLine(StringBuilder sb, bool pretty, int depth)
		{
			if (!pretty) return;
			sb.Append('\n');
			sb.Append(' ', depth * 4);
		}

		static void WriteObject(StringBuilder sb, object obj, bool pretty, int depth)
		{
			sb.Append('{');
			bool first = true;
			// Like Unity, stop nesting deeper than ten levels.
			List<FieldInfo> fields = depth <= 10 ? SerializedFields(obj.GetType()) : new List<FieldInfo>();
			foreach (FieldInfo f in fields)
			{
				if (!first) sb.Append(',');
				first = false;
				NewLine(sb, pretty, depth + 1);
				WriteString(sb, f.Name);
				sb.Append(pretty ? ": " : ":");
				WriteValue(sb, f.GetValue(obj), f.FieldType, pretty, depth + 1);
			}
			if (!first) NewLine(sb, pretty, depth);
			sb.Append('}');
		}

		static void WriteValue(StringBuilder sb, object value, Type type, bool pretty, int depth)
		{
			if (type == typeof(string)) { WriteString(sb, (string)value ?? ""); return; }
			if (type == typeof(bool)) { sb.Append((bool)value ? "true" : "false"); return; }
			if (type == typeof(float)) { sb.Append(FormatFloat((float)value)); return; }
			if (type == typeof(double)) { sb.Append(FormatDouble((double)value)); return; }
			if (type.IsEnum) { sb.Append(Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture)); return; }
			if (type.IsPrimitive) { sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture)); return; }
			if (type == typeof(char)) { WriteString(sb, value.ToString()); return; }
			// A reference that is not null is still written with instanceID 0 in this stub, unlike
			// Unity, which writes the referenced object's own instance ID.
			if (IsUnityObject(type)) { sb.Append(pretty ? "{\n" + new string(' ', depth * 4 + 4) + "\"instanceID\": 0\n" + new string(' ', depth * 4) + "}" : "{\"instanceID\":0}"); return; }
			if (typeof(IList).IsAssignableFrom(type))
			{
				Type element = type.IsArray ? type.GetElementType() : type.IsGenericType ? type.GetGenericArguments()[0] : typeof(object);
				sb.Append('[');
				bool first = true;
				if (value != null)
				{
					foreach (object item in (IList)value)
					{
						if (!first) sb.Append(',');
						first = false;
						NewLine(sb, pretty, depth + 1);
						WriteValue(sb, item, element, pretty, depth + 1);
					}
				}
				if (!first) NewLine(sb, pretty, depth);
				sb.Append(']');
				return;
			}
			// Nested plain objects: a missing one is written with its default values.
			if (value == null) value = RuntimeHelpers.GetUninitializedObject(type);
			WriteObject(sb, value, pretty, depth);
		}

		// Whole numbers keep a ".0"; otherwise the shortest text that reads back the same.
		static string FormatFloat(float f)
		{
			string s = f.ToString("R", CultureInfo.InvariantCulture);
			return IsWhole(s) ? s + ".0" : s;
		}

		static string FormatDouble(double d)
		{
			string s = d.ToString("R", CultureInfo.InvariantCulture);
			return IsWhole(s) ? s + ".0" : s;
		}

		static bool IsWhole(string s) => s.IndexOfAny(new[] { '.', 'E', 'e', 'N', 'I' }) < 0 && s.IndexOf('\u221E') < 0;

		static void WriteString(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (char c in s)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					default:
						if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("X4", CultureInfo.InvariantCulture));
						else sb.Append(c);
						break;
				}
			}
			sb.Append('"');
		}
	}
}
