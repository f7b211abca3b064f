// Stand-in for Unity's Instantiate: clones a GameObject hierarchy (or a component's, or a ScriptableObject) with its serialized fields,
// re-pointing references to objects inside the clone, then wakes the clone.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine.StandIn
{
    internal static class Cloner
    {
        private const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Assembly EngineAssembly = typeof(Object).Assembly;
        [ThreadStatic] private static bool s_CopyListeners;

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (ReferenceEquals(original, null) || original.m_Destroyed)
                throw new ArgumentException("The Object you want to instantiate is null.");
            if (!ReferenceEquals(parent, null) && parent.m_Destroyed) parent = null;

            GameObject sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceGo == null) return CloneAsset(original);

            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            // Listeners on a prefab template can only come from whoever built it (as Unity's persistent listeners): they are kept.
            // Listeners added at run time by game code on a live object are not serialized by Unity, so its clones start without them.
            s_CopyListeners = sourceGo.IsPrefab;
            int scene = parent != null ? parent.m_GameObject.m_SceneHandle : Scenes.ActiveHandleForNewObjects;
            var cloneGo = CreateSkeleton(sourceGo, scene, map);
            cloneGo.SetNameCore(sourceGo.name + "(Clone)");

            // fields, once every object of the clone exists
            foreach (var kv in new List<KeyValuePair<Object, Object>>(map))
                if (kv.Key is Component src && !(src is Transform)) CopyComponentFields(src, (Component)kv.Value, map);

            // placement
            var t = cloneGo.m_Transform;
            var st = sourceGo.m_Transform;
            if (position.HasValue)
            {
                t.m_LocalPosition = position.Value;
                t.m_LocalRotation = rotation ?? Quaternion.identity;
                if (parent != null)
                {
                    bool wasActiveFlag = cloneGo.activeSelf;
                    cloneGo.SetActiveSelfRaw(false);
                    t.SetParent(parent, true);
                    t.m_LocalScale = st.m_LocalScale;
                    cloneGo.SetActiveSelfRaw(wasActiveFlag);
                }
            }
            else if (parent != null)
            {
                if (worldSpace) { t.m_LocalPosition = st.position; t.m_LocalRotation = st.rotation; t.m_LocalScale = st.lossyScale; }
                bool wasActiveFlag = cloneGo.activeSelf;
                cloneGo.SetActiveSelfRaw(false);
                t.SetParent(parent, worldSpace);
                cloneGo.SetActiveSelfRaw(wasActiveFlag);
            }
            else
            {
                t.m_LocalPosition = st.position;
                t.m_LocalRotation = st.rotation;
                t.m_LocalScale = st.lossyScale;
            }

            foreach (var kv in map)
                if (kv.Value is Component c) Lifecycle.CallAdded(c);

            if (cloneGo.activeInHierarchy) Lifecycle.ActivateHierarchy(cloneGo);

            if (original is GameObject) return cloneGo;
            return map.TryGetValue(original, out var mapped) ? mapped : null;
        }

        private static GameObject CreateSkeleton(GameObject src, int scene, Dictionary<Object, Object> map)
        {
            var srcT = src.m_Transform;
            var t = srcT is RectTransform srt
                ? new RectTransform { m_AnchorMin = srt.m_AnchorMin, m_AnchorMax = srt.m_AnchorMax, m_SizeDelta = srt.m_SizeDelta, m_Pivot = srt.m_Pivot }
                : new Transform();
            t.m_LocalPosition = srcT.m_LocalPosition;
            t.m_LocalRotation = srcT.m_LocalRotation;
            t.m_LocalScale = srcT.m_LocalScale;
            var go = new GameObject(src.name, t, scene);
            go.tag = src.tag;
            go.layer = src.layer;
            go.isStatic = src.isStatic;
            go.SetActiveSelfRaw(src.activeSelf);
            map[src] = go;
            map[srcT] = t;

            foreach (var c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var clone = (Component)CreateInstance(c.GetType());
                if (c is Behaviour b) ((Behaviour)clone).SetEnabledRaw(b.enabled);
                go.AttachComponent(clone);
                map[c] = clone;
            }
            foreach (var child in srcT.m_Children)
            {
                if (child.m_Destroyed) continue;
                var childGo = CreateSkeleton(child.m_GameObject, scene, map);
                childGo.m_Transform.m_Parent = t;
                t.m_Children.Add(childGo.m_Transform);
            }
            return go;
        }

        private static object CreateInstance(Type type)
        {
            try { return Activator.CreateInstance(type, true); }
            catch (MissingMethodException) { return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type); }
        }

        private static Object CloneAsset(Object original)
        {
            s_CopyListeners = true;
            var clone = (Object)CreateInstance(original.GetType());
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance) { [original] = clone };
            bool wholesale = original.GetType().Assembly == EngineAssembly;
            for (var type = original.GetType(); type != null && type != typeof(Object) && type != typeof(ScriptableObject); type = type.BaseType)
            {
                foreach (var f in type.GetFields(InstanceFields))
                {
                    if (f.IsInitOnly && !wholesale) continue;
                    if (!wholesale && !IsSerializedField(f)) continue;
                    f.SetValue(clone, CopyValue(f.GetValue(original), f.FieldType, map, wholesale, 0));
                }
            }
            clone.SetNameCore(original.name + "(Clone)");
            return clone;
        }

        // ---- field rules ----
        private static readonly ConcurrentDictionary<Type, FieldInfo[]> s_FieldCache = new ConcurrentDictionary<Type, FieldInfo[]>();

        /// <summary>Fields copied by Instantiate: stand-in (engine) types wholesale, game types by Unity's serialization rules.</summary>
        private static FieldInfo[] FieldsOf(Type type) => s_FieldCache.GetOrAdd(type, t =>
        {
            var list = new List<FieldInfo>();
            for (var ty = t; ty != null && ty != typeof(MonoBehaviour) && ty != typeof(Behaviour) && ty != typeof(Component) && ty != typeof(Object) && ty != typeof(object); ty = ty.BaseType)
            {
                bool engine = ty.Assembly == EngineAssembly;
                foreach (var f in ty.GetFields(InstanceFields))
                {
                    if (engine) { list.Add(f); continue; }
                    if (IsSerializedField(f)) list.Add(f);
                }
            }
            return list.ToArray();
        });

        internal static bool IsSerializedField(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(System.NonSerializedAttribute), false)) return false;
            if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null && f.GetCustomAttribute<SerializeReference>() == null) return false;
            return IsSerializableType(f.FieldType, 0);
        }

        internal static bool IsSerializableType(Type t, int depth)
        {
            if (depth > 7) return false;
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSerializableType(t.GetElementType(), depth + 1);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var e = t.GetGenericArguments()[0];
                return !(e.IsGenericType && e.GetGenericTypeDefinition() == typeof(List<>)) && !e.IsArray && IsSerializableType(e, depth + 1);
            }
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsAbstract || t.IsInterface) return false;
            if (t.Assembly == EngineAssembly && t.IsValueType) return true;
            if (typeof(UnityEventBase).IsAssignableFrom(t)) return true;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>)) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        private static void CopyComponentFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            bool engineType = src.GetType().Assembly == EngineAssembly;
            foreach (var f in FieldsOf(src.GetType()))
            {
                bool wholesale = f.DeclaringType.Assembly == EngineAssembly;
                object value = f.GetValue(src);
                if (wholesale && typeof(Delegate).IsAssignableFrom(f.FieldType)) { f.SetValue(dst, null); continue; }
                try { f.SetValue(dst, CopyValue(value, f.FieldType, map, wholesale, 0)); }
                catch (Exception e) { Debug.LogWarning("Instantiate: could not copy field " + f.DeclaringType.Name + "." + f.Name + ": " + e.Message); }
            }
            _ = engineType;
        }

        /// <summary>Value copy of a field: references to engine objects re-pointed into the clone, collections and serializable classes copied.</summary>
        private static object CopyValue(object value, Type declared, Dictionary<Object, Object> map, bool wholesale, int depth)
        {
            if (value == null) return null;
            if (value is Object uo)
            {
                return map.TryGetValue(uo, out var mapped) ? mapped : uo;
            }
            var t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || value is decimal) return value;
            if (depth > 10) return value;
            if (value is Delegate) return wholesale ? null : value;
            if (value is Array arr)
            {
                var et = t.GetElementType();
                var copy = Array.CreateInstance(et, arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), et, map, wholesale, depth + 1), i);
                return copy;
            }
            if (value is UnityEventBase ev)
            {
                var copy = (UnityEventBase)CreateInstance(t);
                // Persistent calls are serialized, so every clone keeps them.
                foreach (var (call, arguments) in ev.m_PersistentCalls) copy.m_PersistentCalls.Add((RepointDelegate(call, map), arguments));
                if (s_CopyListeners)
                    foreach (var d in ev.Listeners) copy.Listeners.Add(RepointDelegate(d, map));
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var et = t.GetGenericArguments()[0];
                var copy = (IList)Activator.CreateInstance(t);
                foreach (var item in (IList)value) copy.Add(CopyValue(item, et, map, wholesale, depth + 1));
                return copy;
            }
            if (wholesale && value is IDictionary dict && t.IsGenericType)
            {
                var copy = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in dict) copy[CopyValue(e.Key, typeof(object), map, true, depth + 1)] = CopyValue(e.Value, typeof(object), map, true, depth + 1);
                return copy;
            }
            if (t.IsValueType)
            {
                if (t.Assembly == EngineAssembly || t.IsPrimitive) return value;
                if (!t.IsDefined(typeof(SerializableAttribute), false)) return value;
                return CopyObjectFields(value, t, map, wholesale, depth);
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && !(value is Type) && t.Assembly != typeof(object).Assembly)
                return CopyObjectFields(value, t, map, wholesale, depth);
            return value;
        }

        private static object CopyObjectFields(object value, Type t, Dictionary<Object, Object> map, bool wholesale, int depth)
        {
            object copy = CreateInstance(t);
            for (var ty = t; ty != null && ty != typeof(object) && ty != typeof(ValueType); ty = ty.BaseType)
            {
                foreach (var f in ty.GetFields(InstanceFields))
                {
                    if (f.IsLiteral) continue;
                    bool take = wholesale || ty.Assembly == EngineAssembly ? true : IsSerializedField(f);
                    if (!take) continue;
                    f.SetValue(copy, CopyValue(f.GetValue(value), f.FieldType, map, wholesale || ty.Assembly == EngineAssembly, depth + 1));
                }
            }
            return copy;
        }

        private static Delegate RepointDelegate(Delegate d, Dictionary<Object, Object> map)
        {
            if (d.Target is Object target && map.TryGetValue(target, out var mapped) && d.Method != null)
            {
                try { return Delegate.CreateDelegate(d.GetType(), mapped, d.Method); }
                catch (ArgumentException) { return d; }
            }
            return d;
        }
    }
}
