// Stand-in for Unity's scene and prefab serialization: builds GameObject trees from JSON view files and copies them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine {
	public static class ViewLoader {
		[ThreadStatic] internal static int building;
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		static Dictionary<string, Type> types;

		/// <summary>Builds a template (an asset: never awake, not in the scene) from a view file's JSON.</summary>
		public static GameObject Build (string json) {
			building++;
			try {
				var binds = new List<(object target, JsonElement fields)> ();
				GameObject root = Node (JsonDocument.Parse (json).RootElement.Clone (), null, binds);
				foreach (var (target, fields) in binds) SetMembers (target, fields, root);
				return root;
			}
			finally { building--; }
		}

		static GameObject Node (JsonElement node, Transform parent, List<(object, JsonElement)> binds) {
			GameObject go;
			if (node.TryGetProperty ("view", out JsonElement view)) {
				go = (GameObject)Copy (Resources.LoadView (view.GetString ()) ?? throw new FileNotFoundException ("view file " + view.GetString ()), null);
			}
			else go = new GameObject ("GameObject");
			if (node.TryGetProperty ("name", out JsonElement n)) go.name = n.GetString ();
			if (node.TryGetProperty ("active", out JsonElement a)) go.activeSelfFlag = a.GetBoolean ();
			if (parent != null) go.transform.SetParent (parent);
			if (node.TryGetProperty ("components", out JsonElement comps))
				foreach (JsonProperty p in comps.EnumerateObject ()) {
					Type t = FindType (p.Name) ?? throw new TypeLoadException ("view file: no component type " + p.Name);
					Component c = go.GetComponent (t) ?? go.AddComponent (t);
					binds.Add ((c, p.Value));
				}
			if (node.TryGetProperty ("children", out JsonElement children))
				foreach (JsonElement child in children.EnumerateArray ()) Node (child, go.transform, binds);
			return go;
		}

		public static Type FindType (string name) {
			if (types == null) {
				types = new Dictionary<string, Type> ();
				try { AppDomain.CurrentDomain.Load ("App"); } catch (Exception) { }
				foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies ()) {
					Type[] ts;
					try { ts = asm.GetTypes (); } catch (ReflectionTypeLoadException e) { ts = e.Types.Where (x => x != null).ToArray (); }
					foreach (Type t in ts) {
						if (!typeof (Component).IsAssignableFrom (t)) continue;
						types[t.FullName] = t;
						types[t.Name] = types.ContainsKey (t.Name) && types[t.Name] != t ? null : t;
					}
				}
			}
			return types.TryGetValue (name, out Type r) ? r : null;
		}

		static void SetMembers (object target, JsonElement fields, GameObject root) {
			foreach (JsonProperty p in fields.EnumerateObject ()) {
				MemberInfo m = Member (target.GetType (), p.Name) ?? throw new MissingMemberException (target.GetType ().Name, p.Name);
				Type t = m is FieldInfo f ? f.FieldType : ((PropertyInfo)m).PropertyType;
				object v = Convert (p.Value, t, root);
				if (m is FieldInfo fi) fi.SetValue (target, v); else ((PropertyInfo)m).SetValue (target, v);
			}
		}

		static MemberInfo Member (Type type, string name) {
			for (Type t = type; t != null; t = t.BaseType) {
				MemberInfo m = (MemberInfo)t.GetField (name, All | BindingFlags.DeclaredOnly)
					?? t.GetProperties (All | BindingFlags.DeclaredOnly).FirstOrDefault (x => x.Name == name && x.CanWrite);
				if (m != null) return m;
			}
			return null;
		}

		static object Convert (JsonElement v, Type t, GameObject root) {
			if (v.ValueKind == JsonValueKind.Null) return null;
			if (typeof (Object).IsAssignableFrom (t) && v.ValueKind == JsonValueKind.String) {
				string s = v.GetString ();
				if (s.StartsWith ("@")) return Resources.Load (s.Substring (1), t);
				Transform at = s.Length == 0 ? root.transform : root.transform.Find (s);
				if (at == null) throw new ArgumentException ("view file: no object at path " + s + " in " + root.name);
				if (t == typeof (GameObject)) return at.gameObject;
				return at.gameObject.GetComponent (t);
			}
			if (t.IsEnum) return Enum.Parse (t, v.GetString ());
			if (t == typeof (string)) return v.GetString ();
			if (t == typeof (bool)) return v.GetBoolean ();
			if (t.IsPrimitive || t == typeof (decimal)) return System.Convert.ChangeType (v.GetDouble (), t);
			if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition () == typeof (List<>))) {
				Type et = t.IsArray ? t.GetElementType () : t.GetGenericArguments ()[0];
				var items = v.EnumerateArray ().Select (x => Convert (x, et, root)).ToList ();
				if (t.IsArray) { Array arr = Array.CreateInstance (et, items.Count); for (int i = 0; i < items.Count; i++) arr.SetValue (items[i], i); return arr; }
				var list = (IList)Activator.CreateInstance (t);
				foreach (object o in items) list.Add (o);
				return list;
			}
			object obj = Activator.CreateInstance (t, true);
			if (t == typeof (Color)) obj = Color.white;
			SetMembers (obj, v, root);
			return obj;
		}

		// ---- Instantiate
		public static Object Instantiate (Object original, Transform parent) {
			if (original is GameObject || original is Component) {
				GameObject src = original is Component c ? c.gameObject : (GameObject)original;
				var map = new Dictionary<object, object> ();
				GameObject copy;
				building++;
				try { copy = (GameObject)Copy (src, map); }
				finally { building--; }
				copy.name = src.name + "(Clone)";
				if (parent != null) copy.transform.SetParent (parent);
				Activate (copy);
				return (Object)map[original];
			}
			// Other objects get a shallow copy, so their arrays, lists and class fields stay
			// shared with the original, while Unity's Instantiate copies their serialized data.
			var clone = (Object)typeof (object).GetMethod ("MemberwiseClone", All).Invoke (original, null);
			clone.name = original.name + "(Clone)";
			return clone;
		}

		/// <summary>Turns a copied template tree into live scene objects and runs their Awake/OnEnable.</summary>
		internal static void Activate (GameObject go) {
			var all = go.GetComponentsInChildren<Transform> (true);
			foreach (Transform t in all) if (t.gameObject.template) { t.gameObject.template = false; EngineLoop.Register (t.gameObject); }
			EngineLoop.Refresh (go);
		}

		static object Copy (GameObject src, Dictionary<object, object> map) {
			map = map ?? new Dictionary<object, object> ();
			var pairs = new List<(Component from, Component to)> ();
			GameObject root = Clone (src, null, map, pairs);
			foreach (var (from, to) in pairs) CopyFields (from, to, from.GetType (), map);
			return root;
		}

		static GameObject Clone (GameObject src, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs) {
			var go = new GameObject (src.name) { layer = src.layer };
			go.activeSelfFlag = src.activeSelfFlag;
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localScale = src.transform.localScale;
			go.transform.localRotation = src.transform.localRotation;
			if (parent != null) go.transform.SetParent (parent);
			foreach (Component c in src.components) {
				if (c is Transform || c.destroyed) continue;
				Component n = go.AddComponent (c.GetType ());
				if (c is Behaviour b) ((Behaviour)n).enabled = b.enabled;
				map[c] = n;
				pairs.Add ((c, n));
			}
			foreach (Transform t in src.transform.children) Clone (t.gameObject, go.transform, map, pairs);
			return go;
		}

		static readonly Assembly engine = typeof (Object).Assembly;
		static void CopyFields (object from, object to, Type type, Dictionary<object, object> map) {
			for (Type t = type; t != null && t != typeof (MonoBehaviour) && t != typeof (Behaviour) && t != typeof (Component) && t != typeof (Object) && t != typeof (object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields (All | BindingFlags.DeclaredOnly)) {
					if (f.IsNotSerialized || typeof (Delegate).IsAssignableFrom (f.FieldType)) continue;
					if (t.Assembly != engine && !f.IsPublic && f.GetCustomAttribute<SerializeField> () == null) continue;
					object v = CopyValue (f.GetValue (from), map);
					if (v != Skip) f.SetValue (to, v);
				}
		}

		static readonly object Skip = new object ();
		static object CopyValue (object v, Dictionary<object, object> map) {
			if (v == null || v is string || v.GetType ().IsPrimitive || v.GetType ().IsEnum) return v;
			if (v is Object o) return map.TryGetValue (o, out object m) ? m : o;
			Type t = v.GetType ();
			if (t.IsValueType) return v;
			if (v is Array a) {
				Array r = Array.CreateInstance (t.GetElementType (), a.Length);
				for (int i = 0; i < a.Length; i++) { object x = CopyValue (a.GetValue (i), map); r.SetValue (x == Skip ? null : x, i); }
				return r;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition () == typeof (List<>)) {
				var r = (IList)Activator.CreateInstance (t);
				foreach (object x in (IList)v) { object y = CopyValue (x, map); r.Add (y == Skip ? null : y); }
				return r;
			}
			if (t.IsSerializable && t.Assembly != typeof (object).Assembly && !t.Assembly.GetName ().Name.StartsWith ("System")) {
				// A class instance reached twice maps to one copy, so shared references stay
				// shared, while Unity's serializer without SerializeReference gives each field its
				// own copy.
				if (map.TryGetValue (v, out object done)) return done;
				object r = Activator.CreateInstance (t, true);
				map[v] = r;
				CopyFields (v, r, t, map);
				return r;
			}
			return Skip;
		}
	}
}
