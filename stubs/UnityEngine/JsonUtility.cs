// Stands in for UnityEngine.JsonUtility, handing on to Newtonsoft.Json with JsonUtility's field rules.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public static class JsonUtility
	{
		static readonly JsonSerializerSettings settings = new JsonSerializerSettings
		{
			ContractResolver = new FieldsResolver(),
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			MissingMemberHandling = MissingMemberHandling.Ignore,
			NullValueHandling = NullValueHandling.Include,
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
			FloatParseHandling = FloatParseHandling.Double,
		};

		public static string ToJson(object obj) { return ToJson(obj, false); }
		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return "";
			return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);
		}
		public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) return null;
			if (type == null) throw new ArgumentNullException("type");
			return JsonConvert.DeserializeObject(json, type, settings);
		}
		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			if (string.IsNullOrEmpty(json) || objectToOverwrite == null) return;
			JsonConvert.PopulateObject(json, objectToOverwrite, settings);
		}

		// Public and [SerializeField] fields only, no properties, no dictionaries, nested classes only when [Serializable].
		class FieldsResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				var list = new List<MemberInfo>();
				var stack = new List<Type>();
				for (Type t = objectType; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType) stack.Insert(0, t);
				foreach (Type t in stack)
				{
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (Cloner.IsSerialized(f) && Serializable(f.FieldType)) list.Add(f);
					}
				}
				return list;
			}

			static bool Serializable(Type t)
			{
				if (t.IsArray) return t.GetArrayRank() == 1 && Element(t.GetElementType());
				if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Element(t.GetGenericArguments()[0]);
				return Element(t);
			}
			static bool Element(Type t)
			{
				if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
				if (typeof(Object).IsAssignableFrom(t) || typeof(IDictionary).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)) return false;
				if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))) return false;
				if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Nullable<>)) return false;
				return t.IsSerializable || (t.IsValueType && t.Namespace == "UnityEngine");
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty p = base.CreateProperty(member, memberSerialization);
				p.PropertyName = member.Name;
				p.Readable = true;
				p.Writable = true;
				Type ft = ((FieldInfo)member).FieldType;
				if (ft == typeof(string) || ft.IsArray || (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) || (!ft.IsValueType && !ft.IsArray && !typeof(IEnumerable).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null
					&& ft != member.DeclaringType && Array.TrueForAll(ft.GetFields(), x => x.FieldType != ft && x.FieldType != member.DeclaringType)))
				{
					p.ValueProvider = new NotNull(p.ValueProvider, ft);
				}
				return p;
			}

			// JsonUtility writes a null string as "" and a null nested object as one with default fields.
			class NotNull : IValueProvider
			{
				readonly IValueProvider inner;
				readonly Type type;
				public NotNull(IValueProvider inner, Type type) { this.inner = inner; this.type = type; }
				public void SetValue(object target, object value) { inner.SetValue(target, value); }
				public object GetValue(object target)
				{
					object v = inner.GetValue(target);
					if (v != null) return v;
					return type == typeof(string) ? "" : type.IsArray ? Array.CreateInstance(type.GetElementType(), 0) : Activator.CreateInstance(type);
				}
			}

			protected override JsonContract CreateContract(Type objectType)
			{
				// Primitives, arrays, lists and other enumerables get Newtonsoft's own contracts,
				// so a top-level array or list is written and read as a JSON array here, where
				// Unity's JsonUtility handles only objects at the top level.
				if (objectType.IsPrimitive || objectType.IsEnum || objectType == typeof(string) || objectType.IsArray || typeof(IEnumerable).IsAssignableFrom(objectType) || objectType == typeof(object) || Nullable.GetUnderlyingType(objectType) != null)
				{
					return base.CreateContract(objectType);
				}
				JsonObjectContract c = CreateObjectContract(objectType);
				if (c.DefaultCreator == null || c.DefaultCreatorNonPublic)
				{
					ConstructorInfo ctor = objectType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
					c.DefaultCreator = ctor != null ? (Func<object>)(() => ctor.Invoke(null)) : () => System.Runtime.Serialization.FormatterServices.GetUninitializedObject(objectType);
					c.DefaultCreatorNonPublic = false;
				}
				c.OverrideCreator = null;
				c.CreatorParameters.Clear();
				if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
				{
					c.OnSerializingCallbacks.Add((o, ctx) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
					c.OnDeserializedCallbacks.Add((o, ctx) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
				}
				return c;
			}
		}
	}
}
