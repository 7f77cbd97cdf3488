// Stands in for the JsonFx.Json library (JsonReader, JsonWriter, JsonIgnore), handing on to System.Text.Json.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace JsonFx.Json {

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class JsonIgnoreAttribute : Attribute {}

	public static class JsonReader {
		const BindingFlags Members = BindingFlags.Public | BindingFlags.Instance;

		// Empty input gives default(T); objects become Hashtable, arrays object[] unless T asks for types.
		public static T Deserialize<T>(string value) {
			if (string.IsNullOrWhiteSpace(value)) return default(T);
			using (JsonDocument doc = JsonDocument.Parse(value))
				return (T)Read(doc.RootElement, typeof(T));
		}

		static object Read(JsonElement e, Type t) {
			switch (e.ValueKind) {
			case JsonValueKind.Object:
				if (t.IsAssignableFrom(typeof(Hashtable))) {
					Hashtable table = new Hashtable();
					foreach (JsonProperty p in e.EnumerateObject()) table[p.Name] = Read(p.Value, typeof(object));
					return table;
				}
				object o = t.GetConstructor(Type.EmptyTypes) != null || t.IsValueType ? Activator.CreateInstance(t) : RuntimeHelpers.GetUninitializedObject(t);
				foreach (JsonProperty p in e.EnumerateObject()) {
					FieldInfo f = t.GetField(p.Name, Members);
					if (f != null && !f.IsDefined(typeof(JsonIgnoreAttribute)) && !f.IsInitOnly) {
						f.SetValue(o, Read(p.Value, f.FieldType));
						continue;
					}
					PropertyInfo pi = t.GetProperty(p.Name, Members);
					if (pi != null && pi.SetMethod != null && pi.SetMethod.IsPublic && pi.GetIndexParameters().Length == 0 && !pi.IsDefined(typeof(JsonIgnoreAttribute)))
						pi.SetValue(o, Read(p.Value, pi.PropertyType));
				}
				return o;
			case JsonValueKind.Array:
				Type et = t.IsArray ? t.GetElementType() : typeof(object);
				Array a = Array.CreateInstance(et, e.GetArrayLength());
				int i = 0;
				foreach (JsonElement item in e.EnumerateArray()) a.SetValue(Read(item, et), i++);
				return a;
			case JsonValueKind.String:
				return Scalar(e.GetString(), t);
			case JsonValueKind.Number:
				object n = e.TryGetInt32(out int n32) ? n32 : e.TryGetInt64(out long n64) ? n64 : (object)e.GetDouble();
				return Scalar(n, t);
			case JsonValueKind.True:
			case JsonValueKind.False:
				return Scalar(e.GetBoolean(), t);
			default:
				return t.IsValueType ? Activator.CreateInstance(t) : null;
			}
		}

		static object Scalar(object v, Type t) {
			if (t.IsInstanceOfType(v)) return v;
			if (t.IsEnum) return v is string s ? Enum.Parse(t, s) : Enum.ToObject(t, Convert.ToInt64(v));
			return Convert.ChangeType(v, Nullable.GetUnderlyingType(t) ?? t, CultureInfo.InvariantCulture);
		}
	}

	public static class JsonWriter {
		// Classes give their public fields and readable properties (not [JsonIgnore]); structs only their fields.
		public static string Serialize(object value) {
			MemoryStream ms = new MemoryStream();
			using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				Write(w, value);
			return Encoding.UTF8.GetString(ms.ToArray());
		}

		static void Write(Utf8JsonWriter w, object v) {
			switch (v) {
			case null: w.WriteNullValue(); return;
			case string s: w.WriteStringValue(s); return;
			case char c: w.WriteStringValue(c.ToString()); return;
			case bool b: w.WriteBooleanValue(b); return;
			case Enum en: w.WriteNumberValue(Convert.ToInt64(en)); return;
			case float f: w.WriteNumberValue(f); return;
			case double d: w.WriteNumberValue(d); return;
			case decimal m: w.WriteNumberValue(m); return;
			case ulong u: w.WriteNumberValue(u); return;
			case IConvertible n when v.GetType().IsPrimitive: w.WriteNumberValue(n.ToInt64(CultureInfo.InvariantCulture)); return;
			case IDictionary dict:
				w.WriteStartObject();
				foreach (DictionaryEntry de in dict) { w.WritePropertyName(Convert.ToString(de.Key, CultureInfo.InvariantCulture)); Write(w, de.Value); }
				w.WriteEndObject();
				return;
			case IEnumerable list:
				w.WriteStartArray();
				foreach (object item in list) Write(w, item);
				w.WriteEndArray();
				return;
			}
			Type t = v.GetType();
			w.WriteStartObject();
			foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.Instance)) {
				if (f.IsDefined(typeof(JsonIgnoreAttribute))) continue;
				w.WritePropertyName(f.Name);
				Write(w, f.GetValue(v));
			}
			if (!t.IsValueType)
				foreach (PropertyInfo p in t.GetProperties(BindingFlags.Public | BindingFlags.Instance)) {
					if (p.GetMethod == null || !p.GetMethod.IsPublic || p.GetIndexParameters().Length > 0 || p.IsDefined(typeof(JsonIgnoreAttribute))) continue;
					w.WritePropertyName(p.Name);
					Write(w, p.GetValue(v));
				}
			w.WriteEndObject();
		}
	}
}
