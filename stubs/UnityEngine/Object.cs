// Stand-in for the Unity engine: UnityEngine.Object, the base of every engine object (identity, destroyed state, Instantiate, Destroy).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        static int nextInstanceId;

        [NonSerialized] internal bool destroyed;
        [NonSerialized] internal bool destroying;
        [NonSerialized] int instanceId = System.Threading.Interlocked.Increment(ref nextInstanceId);
        [NonSerialized] string objectName = "";

        public string name
        {
            get => GetName();
            set => SetName(value);
        }

        internal virtual string GetName() => objectName;
        internal virtual void SetName(string value) => objectName = value ?? "";

        public int GetInstanceID() => instanceId;

        public override string ToString() => name + " (" + GetType().FullName + ")";

        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;

        public override int GetHashCode() => instanceId;

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        /// <summary>As in the engine: a destroyed object compares equal to null.</summary>
        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x), yNull = IsNull(y);
            if (xNull || yNull) return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public static implicit operator bool(Object exists) => !IsNull(exists);

        // ---- Instantiate ----

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
            => (T)Instantiate((Object)original, parent, worldPositionStays);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => (T)Instantiate((Object)original, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
            => (T)Instantiate((Object)original, position, rotation, parent);

        public static Object Instantiate(Object original) => Clone(original, null, false, null, null);
        public static Object Instantiate(Object original, Transform parent) => Clone(original, parent, false, null, null);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
            => Clone(original, parent, instantiateInWorldSpace, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
            => Clone(original, null, false, position, rotation);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
            => Clone(original, parent, false, position, rotation);

        static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceGo == null)
            {
                var copy = (Object)original.MemberwiseClone();
                copy.destroyed = false;
                copy.instanceId = System.Threading.Interlocked.Increment(ref nextInstanceId);
                copy.objectName = original.name + "(Clone)";
                ObjectCloner.DeepCopyCollections(copy);
                copy.Cloned();
                return copy;
            }

            var map = new Dictionary<Object, Object>();
            GameObject clone = ObjectCloner.CloneTree(sourceGo, map);
            clone.name = sourceGo.name + "(Clone)";
            ObjectCloner.CopyAllFields(map);
            Transform t = clone.transform;
            Vector3 worldPos = sourceGo.transform.position;
            Quaternion worldRot = sourceGo.transform.rotation;
            if (parent != null)
            {
                t.AttachTo(parent);
                if (worldPositionStays) { t.position = worldPos; t.rotation = worldRot; }
            }
            if (position.HasValue) t.position = position.Value;
            if (rotation.HasValue) t.rotation = rotation.Value;
            EngineLoop.RegisterTree(clone, parent == null ? SceneManager.SceneForNewObject() : null);
            return original is GameObject ? clone : map[original];
        }

        // ---- Destroy ----

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            EngineLoop.QueueDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj) => EngineLoop.DestroyNow(obj);

        /// <summary>
        /// The allowDestroyingAssets argument is ignored here and the object is always destroyed at
        /// once, whereas Unity refuses to destroy an asset unless this flag is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => EngineLoop.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            go.transform.root.gameObject.rootScene = SceneManager.DontDestroyOnLoadScene;
        }

        // ---- Find ----

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in EngineLoop.LiveObjects(type, false)) return o;
            return null;
        }

        /// <summary>Called on a copy made by Instantiate of a non-GameObject object, to copy what it must not share.</summary>
        internal virtual void Cloned() { }
    }

    /// <summary>Copies a GameObject tree as the engine's Instantiate does: serialized fields are copied, references
    /// into the copied tree point at the copies, the rest keeps the values of the new object's own initializers.</summary>
    static class ObjectCloner
    {
        static readonly Assembly EngineAssembly = typeof(Object).Assembly;

        internal static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var dst = new GameObject(src.name, src.activeSelf, src.layer, src.tag);
            map[src] = dst;
            foreach (Component c in src.components)
            {
                if (c.destroyed) continue;
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.gameObject = dst;
                dst.components.Add(cc);
                if (cc is Transform tr) dst.transformRef = tr;
                if (cc is Behaviour b && c is Behaviour ob) b.enabledFlag = ob.enabledFlag;
                map[c] = cc;
            }
            foreach (Transform child in src.transform.children.ToArray())
            {
                if (child.destroyed || child.gameObject.destroyed) continue;
                GameObject childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.parentRef = dst.transform;
                dst.transform.children.Add(childCopy.transform);
            }
            return dst;
        }

        internal static void CopyAllFields(Dictionary<Object, Object> map)
        {
            foreach (var pair in new List<KeyValuePair<Object, Object>>(map))
                if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map, 0);
        }

        internal static void DeepCopyCollections(Object copy)
        {
            var map = new Dictionary<Object, Object>();
            for (Type t = copy.GetType(); t != null && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(copy);
                    if (v is IList && !f.IsInitOnly) f.SetValue(copy, CloneValue(v, map, 1));
                }
        }

        /// <summary>Whether the engine serializes a field of this type: primitives, enums, strings, engine structs, [Serializable]
        /// classes and structs, one-dimensional arrays and Lists of those, and (with <paramref name="objects"/>) engine objects.</summary>
        internal static bool IsSerializableType(Type t, bool objects)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), objects);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0], objects);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return objects;
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.Namespace != null && t.Namespace.StartsWith("System", StringComparison.Ordinal)) return false;
            if (t.IsValueType && t.Assembly == EngineAssembly) return true;
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsInterface;
        }

        static bool IsCopied(FieldInfo f)
        {
            if (f.IsStatic || f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsLiteral) return false;
            if (f.DeclaringType.Assembly == EngineAssembly) return true;
            if (f.IsInitOnly || !IsSerializableType(f.FieldType, true)) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = src.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsCopied(f)) continue;
                    object v = f.GetValue(src);
                    // Event and delegate fields are skipped, so a copy keeps whatever its own
                    // initializer gives it; Unity's Instantiate copies a serialized UnityEvent
                    // together with its persistent listeners.
                    if (v is Events.UnityEventBase || v is Delegate) continue;
                    f.SetValue(dst, CloneValue(v, map, depth + 1));
                }
        }

        static object CloneValue(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case string _:
                    return v;
                case Array array:
                {
                    var copy = (Array)array.Clone();
                    if (!array.GetType().GetElementType().IsValueType)
                        for (int i = 0; i < copy.Length; i++) copy.SetValue(CloneValue(array.GetValue(i), map, depth), i);
                    return copy;
                }
                case IList list when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                {
                    var copy = (IList)Activator.CreateInstance(v.GetType());
                    foreach (object item in list) copy.Add(CloneValue(item, map, depth));
                    return copy;
                }
            }
            Type type = v.GetType();
            if (type.IsValueType || depth > 8 || !type.IsDefined(typeof(SerializableAttribute), false) || type.Assembly == EngineAssembly) return v;
            object clone;
            try { clone = Activator.CreateInstance(type, true); }
            catch (MissingMethodException) { return v; }
            CopyFields(v, clone, map, depth);
            return clone;
        }
    }
}
