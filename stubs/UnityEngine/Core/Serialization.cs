// Stand-in for Unity's serialization rules: which fields are serialized, empty values for them, and Instantiate's copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

#pragma warning disable SYSLIB0050 // Type.IsSerializable: Unity's own rule is the [Serializable] mark.

namespace UnityEngine.Host
{
    internal static class Serialization
    {
        internal const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Assembly stubs = typeof(Object).Assembly;
        private static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();
        private static readonly object Skip = new object();

        internal static bool IsEngineType(Type t) => t.Assembly == stubs;

        // The engine's own bookkeeping classes, whose fields are handled by hand.
        private static bool IsBase(Type t) =>
            t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
            || t == typeof(ScriptableObject) || t == typeof(Transform) || t == typeof(object);

        /// <summary>The fields Unity would serialize (game types), or every field (engine stand-in types).</summary>
        internal static FieldInfo[] SerializedFields(Type type)
        {
            lock (cache)
            {
                if (cache.TryGetValue(type, out var f)) return f;
                var list = new List<FieldInfo>();
                for (var t = type; t != null && !IsBase(t); t = t.BaseType)
                    foreach (var fi in t.GetFields(Fields))
                        if (IsEngineType(t) || IsSerialized(fi)) list.Add(fi);
                return cache[type] = list.ToArray();
            }
        }

        private static bool IsSerialized(FieldInfo f) =>
            !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && CanSerialize(f.FieldType);

        private static bool CanSerialize(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // An element type that is itself an array or List passes this check, so fields such as
            // int[][] or List<List<int>> count as serialized here, unlike Unity, which does not
            // serialize nested arrays or lists.
            if (t.IsArray) return t.GetArrayRank() == 1 && CanSerialize(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return CanSerialize(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract) return false;
            return IsEngineType(t) || (t.IsSerializable && (t.Namespace == null || !t.Namespace.StartsWith("System")));
        }

        /// <summary>Gives every null serialized string, array, List or serializable class field an empty value (game types).</summary>
        internal static void FillEmpty(object target, int depth = 0)
        {
            if (target == null || depth > 7 || IsEngineType(target.GetType())) return;
            foreach (var f in SerializedFields(target.GetType()))
            {
                var t = f.FieldType;
                if (typeof(Object).IsAssignableFrom(t) || t.IsValueType) continue;
                var v = f.GetValue(target);
                if (v == null)
                {
                    v = Empty(t);
                    if (v == null) continue;
                    f.SetValue(target, v);
                }
                if (!(v is string) && !(v is IEnumerable) && !IsEngineType(v.GetType())) FillEmpty(v, depth + 1);
            }
        }

        private static object Empty(Type t)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(t, true);
            return null;
        }

        /// <summary>Copies src's serialized fields into dst, pointing references inside the copied tree at the copies.</summary>
        internal static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (var f in SerializedFields(src.GetType()))
            {
                var v = CloneValue(f.GetValue(src), map, IsEngineType(f.DeclaringType));
                if (!ReferenceEquals(v, Skip)) f.SetValue(dst, v);
            }
        }

        private static object CloneValue(object v, Dictionary<object, object> map, bool engine)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (v is Delegate d) return engine ? Remap(d, map) : Skip;
            if (v.GetType().IsValueType) return v;
            if (map.TryGetValue(v, out var done)) return done;
            var type = v.GetType();
            if (v is Array a)
            {
                var na = Array.CreateInstance(type.GetElementType(), a.Length);
                map[v] = na;
                for (int i = 0; i < a.Length; i++) na.SetValue(Unskip(CloneValue(a.GetValue(i), map, engine)), i);
                return na;
            }
            if (v is IList list && type.IsGenericType)
            {
                var nl = (IList)Activator.CreateInstance(type);
                map[v] = nl;
                foreach (var e in list) nl.Add(Unskip(CloneValue(e, map, engine)));
                return nl;
            }
            if (v is IDictionary dict && type.IsGenericType)
            {
                if (!engine) return Skip;
                var nd = (IDictionary)Activator.CreateInstance(type);
                map[v] = nd;
                foreach (DictionaryEntry e in dict) nd[CloneValue(e.Key, map, true)] = Unskip(CloneValue(e.Value, map, true));
                return nd;
            }
            if (type.Namespace != null && type.Namespace.StartsWith("System")) return engine ? v : Skip;
            if (!engine && !IsEngineType(type) && !type.IsSerializable) return Skip;
            var copy = RuntimeHelpers.GetUninitializedObject(type);
            map[v] = copy;
            if (IsEngineType(type))
                for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (var f in t.GetFields(Fields)) f.SetValue(copy, Unskip(CloneValue(f.GetValue(v), map, true)));
            else
            {
                var init = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (init != null) { copy = init.Invoke(null); map[v] = copy; }
                CopyFields(v, copy, map);
            }
            return copy;
        }

        private static object Unskip(object v) => ReferenceEquals(v, Skip) ? null : v;

        // A listener on an object of the copied tree calls the copy instead.
        private static Delegate Remap(Delegate d, Dictionary<object, object> map)
        {
            var parts = d.GetInvocationList();
            Delegate result = null;
            foreach (var p in parts)
            {
                var np = p.Target != null && map.TryGetValue(p.Target, out var t) && t.GetType() == p.Target.GetType()
                    ? Delegate.CreateDelegate(p.GetType(), t, p.Method) : p;
                result = Delegate.Combine(result, np);
            }
            return result;
        }
    }
}
