// Stand-in for Unity's Instantiate: clones a whole hierarchy with its components. Fields are copied
// as Unity serializes them (public or [SerializeField], serializable types); references into the
// original hierarchy are pointed at the clones, others kept; arrays, lists and [Serializable]
// values are copied. Own code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Engine types that hold references the cloner must point at the clones.</summary>
    internal interface IRemapOnClone
    {
        object CloneRemapped(Func<object, object> remap);
    }

    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (source == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject clone = Shell(source, null, map);
            foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
            {
                if (pair.Key is Component)
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            clone.name = source.name + "(Clone)";
            Transform t = clone.transform;
            if (parent != null)
            {
                EngineLoop.roots.Remove(t);
                t.parentTransform = parent;
                parent.children.Add(t);
            }
            if (parent == null || worldPositionStays)
            {
                t.position = source.transform.position;
                t.rotation = source.transform.rotation;
            }
            EngineLoop.Refresh(clone);
            return (Object)map[original];
        }

        static GameObject Shell(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(source.name);
            go.active = source.active;
            go.layer = source.layer;
            go.tag = source.tag;
            if (source.transform is RectTransform)
            {
                go.transform.MakeRect();
            }
            if (parent != null)
            {
                EngineLoop.roots.Remove(go.transform);
                go.transform.parentTransform = parent;
                parent.children.Add(go.transform);
            }
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source.components)
            {
                if (!(c is Transform) && !c.destroyed)
                {
                    Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                    go.Attach(copy);
                    map[c] = copy;
                }
            }
            foreach (Transform child in source.transform.children)
            {
                Shell(child.gameObject, go.transform, map);
            }
            return go;
        }

        static void CopyFields(object source, object target, Dictionary<object, object> map, int depth = 0)
        {
            for (Type type = source.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                bool engineType = type.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo field in type.GetFields(Fields))
                {
#pragma warning disable SYSLIB0050 // [NonSerialized] is how Unity marks fields it does not copy
                    if ((field.Attributes & FieldAttributes.NotSerialized) != 0 || field.IsInitOnly || field.IsLiteral)
#pragma warning restore SYSLIB0050
                    {
                        continue;
                    }
                    if (!engineType && (!(field.IsPublic || field.IsDefined(typeof(SerializeField), false)) || !Serializable(field.FieldType)))
                    {
                        continue;
                    }
                    field.SetValue(target, CopyValue(field.GetValue(source), map, depth));
                }
            }
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                // A jagged array such as int[][] counts as serializable here, and so does a
                // List<List<T>>, whereas Unity does not serialize nested arrays or lists.
                return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Serializable(t.GetGenericArguments()[0]);
            }
            if (t.Assembly == typeof(Object).Assembly)
            {
                return true;
            }
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t);
        }

        internal static object CopyValue(object value, Dictionary<object, object> map, int depth)
        {
            if (value == null || value is string || value is Delegate || value.GetType().IsPrimitive || value.GetType().IsEnum)
            {
                return value;
            }
            if (value is Object obj)
            {
                return map.TryGetValue(obj, out object mapped) ? mapped : obj;
            }
            if (depth > 10)
            {
                return null;
            }
            if (value is IRemapOnClone remappable)
            {
                return remappable.CloneRemapped(v => CopyValue(v, map, depth + 1));
            }
            Type type = value.GetType();
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            if (value is IList list && type.IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list)
                {
                    copy.Add(CopyValue(item, map, depth + 1));
                }
                return copy;
            }
            if (value is IDictionary dictionary)
            {
                IDictionary copy = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry entry in dictionary)
                {
                    copy[entry.Key] = CopyValue(entry.Value, map, depth + 1);
                }
                return copy;
            }
            if (!type.IsValueType && type.GetConstructor(Type.EmptyTypes) == null && type.GetConstructor(Fields, Type.EmptyTypes) == null)
            {
                return value;
            }
            // The copy takes the value's runtime type, and a null value stays null; Unity's
            // serializer uses the field's declared type for plain [Serializable] classes and gives
            // a null one a new default instance.
            object target = type.IsValueType ? value : Activator.CreateInstance(type, true);
            CopyFields(value, target, map, depth + 1);
            return target;
        }
    }
}
