// Part of the Unity engine stand-in: Object.Instantiate as a deep copy of an object with its
// children and components. Serialized fields are copied (the stand-ins' own components keep all
// their fields); references that point inside the copied hierarchy point to the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Instantiate makes the copy in two passes inside one Host.Build call: CopyTree makes the
    /// objects, transforms and bare components and maps each original to its copy, then CopyFields
    /// fills component fields through CopyValue, which looks in that map so references inside the
    /// hierarchy land on the copies. An Object that is neither a GameObject nor a Component goes to
    /// CloneAsset instead.
    /// </summary>
    internal static class Cloner
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Type[] coreTypes = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(GameObject) };

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                return CloneAsset(original);
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = null;
            Host.Build(() =>
            {
                copy = CopyTree(source, parent, map);
                copy.name = source.name + "(Clone)";
                foreach (var pair in map.ToList())
                {
                    if (pair.Key is Component from && !(from is Transform))
                    {
                        CopyFields(from, pair.Value, from.GetType(), map);
                    }
                }
                Host.Changed();
                if (position.HasValue)
                {
                    copy.transform.position = position.Value;
                    copy.transform.rotation = rotation.Value;
                }
                else if (parent != null && !worldSpace)
                {
                    copy.transform.localPositionValue = source.transform.localPositionValue;
                    copy.transform.localRotationValue = source.transform.localRotationValue;
                }
                else
                {
                    copy.transform.position = source.transform.position;
                    copy.transform.rotation = source.transform.rotation;
                }
            });
            Host.Changed();
            return original is GameObject ? copy : (Object)map[original];
        }

        private static GameObject CopyTree(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(source.name, source.transform.GetType());
            go.tag = source.tag;
            go.layer = source.layer;
            go.isStatic = source.isStatic;
            go.active = source.active;
            map[source] = go;
            Transform t = go.transform;
            map[source.transform] = t;
            CopyFields(source.transform, t, source.transform.GetType(), map);
            t.localPositionValue = source.transform.localPositionValue;
            t.localRotationValue = source.transform.localRotationValue;
            t.localScaleValue = source.transform.localScaleValue;
            if (parent != null)
            {
                t.parentTransform = parent;
                parent.children.Add(t);
            }
            foreach (Component c in source.components.Skip(1))
            {
                Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.gameObject = go;
                if (c is Behaviour b)
                {
                    ((Behaviour)nc).isEnabled = b.isEnabled;
                }
                go.components.Add(nc);
                map[c] = nc;
            }
            foreach (Transform child in source.transform.children)
            {
                CopyTree(child.gameObject, t, map);
            }
            return go;
        }

        private static bool Serialized(FieldInfo f, bool stubType)
        {
            if (f.IsStatic || f.IsLiteral || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType) && !stubType)
            {
                return false;
            }
            return stubType || f.IsPublic || f.IsDefined(typeof(SerializeField)) || f.IsDefined(typeof(SerializeReference));
        }

        private static void CopyFields(object from, object to, Type type, Dictionary<object, object> map)
        {
            for (Type t = type; t != null && t != typeof(object) && !coreTypes.Contains(t); t = t.BaseType)
            {
                bool stubType = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(Flags))
                {
                    if (Serialized(f, stubType) && !f.IsInitOnly)
                    {
                        f.SetValue(to, CopyValue(f.GetValue(from), map));
                    }
                    else if (f.IsInitOnly && stubType && f.GetValue(from) is IList list && f.GetValue(to) is IList target && !target.IsFixedSize)
                    {
                        target.Clear();
                        foreach (object item in list)
                        {
                            target.Add(CopyValue(item, map));
                        }
                    }
                }
            }
        }

        private static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum)
            {
                return value;
            }
            if (map.TryGetValue(value, out object mapped))
            {
                return mapped;
            }
            Type type = value.GetType();
            if (value is Object)
            {
                return value;
            }
            if (value is Delegate d)
            {
                return Rebind(d, map);
            }
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                map[value] = copy;
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map), i);
                }
                return copy;
            }
            // Dictionary and HashSet values are copied here as well, unlike Unity, whose
            // serializer skips them, so there a clone keeps whatever its own field initializer
            // set.
            if (type.IsGenericType && (type.GetGenericTypeDefinition() == typeof(List<>) || type.GetGenericTypeDefinition() == typeof(Dictionary<,>) || type.GetGenericTypeDefinition() == typeof(HashSet<>)))
            {
                object copy = Activator.CreateInstance(type);
                map[value] = copy;
                if (value is IDictionary dict)
                {
                    foreach (DictionaryEntry e in dict)
                    {
                        ((IDictionary)copy).Add(CopyValue(e.Key, map), CopyValue(e.Value, map));
                    }
                }
                else
                {
                    MethodInfo add = type.GetMethod("Add");
                    foreach (object item in (IEnumerable)value)
                    {
                        add.Invoke(copy, new[] { CopyValue(item, map) });
                    }
                }
                return copy;
            }
            bool own = type.Assembly != typeof(object).Assembly && !type.Namespace?.StartsWith("System") == true || type.Namespace == null;
            if (own && (type.IsValueType || type.IsDefined(typeof(SerializableAttribute)) || type.Assembly == typeof(Object).Assembly))
            {
                object copy = type.IsValueType ? value : RuntimeHelpers.GetUninitializedObject(type);
                if (!type.IsValueType)
                {
                    // Recording the copy in the map means two fields that share one serializable
                    // object still share one copy; Unity copies plain serializable classes by
                    // value, giving each field its own copy unless it is marked
                    // SerializeReference.
                    map[value] = copy;
                }
                else
                {
                    copy = RuntimeHelpers.GetObjectValue(value);
                }
                for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(Flags))
                    {
                        if (!f.IsStatic)
                        {
                            f.SetValue(copy, CopyValue(f.GetValue(value), map));
                        }
                    }
                }
                return copy;
            }
            // Any other object is shared with the original, unlike Unity, which leaves a field of
            // a type it cannot serialize at its initial value in the clone.
            return value;
        }

        /// <summary>
        /// As the engine's serializer does for a new component: serialized fields left null get an
        /// empty string, list, array, event or serializable object.
        /// </summary>
        internal static void InitSerialized(object target, int depth = 0)
        {
            for (Type t = target.GetType(); t != null && t != typeof(object) && !coreTypes.Contains(t); t = t.BaseType)
            {
                if (t.Assembly == typeof(Object).Assembly)
                {
                    continue;
                }
                foreach (FieldInfo f in t.GetFields(Flags))
                {
                    if (!Serialized(f, false) || f.IsInitOnly || f.GetValue(target) != null)
                    {
                        continue;
                    }
                    Type ft = f.FieldType;
                    object value = null;
                    if (ft == typeof(string))
                    {
                        value = "";
                    }
                    else if (ft.IsArray)
                    {
                        value = Array.CreateInstance(ft.GetElementType(), 0);
                    }
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        value = Activator.CreateInstance(ft);
                    }
                    else if (depth < 7 && ft.IsClass && !ft.IsAbstract && !typeof(Object).IsAssignableFrom(ft) && !typeof(Delegate).IsAssignableFrom(ft)
                        && (ft.IsSerializable || ft.Assembly == typeof(Object).Assembly)
                        && (ft.GetConstructor(Type.EmptyTypes) != null || ft.Assembly != typeof(Object).Assembly))
                    {
                        // A game class without a parameterless constructor is made bare, as the serializer does.
                        value = ft.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(ft) : RuntimeHelpers.GetUninitializedObject(ft);
                        InitSerialized(value, depth + 1);
                    }
                    if (value != null)
                    {
                        f.SetValue(target, value);
                    }
                }
            }
        }

        private static Delegate Rebind(Delegate d, Dictionary<object, object> map)
        {
            Delegate result = null;
            foreach (Delegate one in d.GetInvocationList())
            {
                Delegate copy = one;
                if (one.Target != null && (map.TryGetValue(one.Target, out object target) || (target = Captured(one.Target, map)) != null))
                {
                    copy = Delegate.CreateDelegate(one.GetType(), target, one.Method);
                }
                result = Delegate.Combine(result, copy);
            }
            return result;
        }

        // A lambda's captured variables that name copied objects name the copies, as a listener's
        // target and argument are remapped by the engine; null when it captures none of them.
        private static object Captured(object closure, Dictionary<object, object> map)
        {
            if (!closure.GetType().IsDefined(typeof(CompilerGeneratedAttribute)))
            {
                return null;
            }
            FieldInfo[] fields = closure.GetType().GetFields(Flags);
            if (!fields.Any(f => f.GetValue(closure) is object v && map.ContainsKey(v)))
            {
                return null;
            }
            object copy = RuntimeHelpers.GetUninitializedObject(closure.GetType());
            map[closure] = copy;
            foreach (FieldInfo f in fields)
            {
                object value = f.GetValue(closure);
                f.SetValue(copy, value != null && map.TryGetValue(value, out object mapped) ? mapped : value);
            }
            return copy;
        }

        private static Object CloneAsset(Object original)
        {
            Object copy = (Object)RuntimeHelpers.GetUninitializedObject(original.GetType());
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance) { [original] = copy };
            for (Type t = original.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Flags))
                {
                    if (!f.IsStatic)
                    {
                        f.SetValue(copy, t == typeof(Object) ? f.GetValue(original) : CopyValue(f.GetValue(original), map));
                    }
                }
            }
            // The copy's id is the original's plus 1000000, so two copies of one asset get the
            // same id; Unity gives each new object an id of its own.
            typeof(Object).GetField("instanceId", Flags).SetValue(copy, original.GetInstanceID() + 1000000);
            copy.name = original.name + "(Clone)";
            return copy;
        }
    }
}
