// Blank placeholder art for the scenes and prefabs: what the engine's editor would hold. A serialized
// field of a component type gets a child object carrying that component; GameObject fields get an
// inactive child; sprites, materials and meshes are blank.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Builds placeholder objects and reads or writes fields by name through reflection. Add, Fill and
/// Make call one another: Fill finds empty serialized fields, Make creates a value for each field's
/// type, and Add makes a child holding a component and then fills that component in turn.
/// </summary>
public static class Art
{
    /// <summary>
    /// DeclaredOnly makes each type return only its own fields. Fill and Field therefore walk
    /// BaseType themselves to reach inherited fields.
    /// </summary>
    private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    public static GameObject Child(Transform parent, string name, bool active = true)
    {
        // Every child is created with a RectTransform instead of a plain Transform. SetParent with
        // false keeps its local values rather than its world position.
        GameObject g = new GameObject(name, typeof(RectTransform));
        g.transform.SetParent(parent, false);
        g.SetActive(active);
        return g;
    }

    /// <summary>A child carrying a component of type T, its own serialized fields filled too.</summary>
    public static T Add<T>(Transform parent, string name) where T : Component => (T)Add(typeof(T), parent, name);

    private static Component Add(Type type, Transform parent, string name)
    {
        GameObject g = Child(parent, name);
        // A GameObject already has its transform, so a request for Transform or RectTransform
        // returns that transform instead of adding another component.
        if (typeof(Transform).IsAssignableFrom(type))
        {
            return g.transform;
        }
        Component c = g.AddComponent(type);
        // A mesh filter gets a four-vertex blank mesh plus a MeshRenderer with a new material, so
        // code that reads the mesh or the renderer finds both.
        if (c is MeshFilter filter)
        {
            filter.sharedMesh = new Mesh { vertices = new Vector3[4] };
            g.AddComponent<MeshRenderer>().sharedMaterial = new Material();
        }
        Fill(c);
        return c;
    }

    /// <summary>Fills every empty serialized field of a game script; lists get two entries.</summary>
    public static void Fill(Component c)
    {
        // Only components from the game's assembly, the one holding Gameplay, are filled. Engine
        // and library components stay as created, which also ends the recursion through Add for
        // those types.
        if (c.GetType().Assembly != typeof(Gameplay).Assembly)
        {
            return;
        }
        // Walks from the concrete type up to MonoBehaviour, which is left out, so fields declared
        // in base classes are filled too.
        for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
        {
            // Public fields and fields marked SerializeField are the ones the editor would
            // serialize.
            foreach (FieldInfo f in t.GetFields(Fields).Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField))))
            {
                // Any name containing "prefab" in any case, or starting with "original", is
                // skipped. Scene builders assign those fields themselves, such as seedPrefab and
                // originalLevelIcon.
                if (f.Name.ToLower().Contains("prefab") || f.Name.StartsWith("original"))
                {
                    continue;
                }
                object value = f.GetValue(c);
                // A UnityEngine.Object that has been destroyed converts to false, so a destroyed
                // reference is replaced just like null.
                if (value == null || (value is UnityEngine.Object o && !o))
                {
                    value = Make(f.FieldType, c.transform, f.Name);
                }
                // Make returns null for types it does not handle, so such fields stay null.
                f.SetValue(c, value);
            }
        }
    }

    private static object Make(Type type, Transform parent, string name)
    {
        if (type == typeof(GameObject))
        {
            return Child(parent, name, false);
        }
        if (typeof(Component).IsAssignableFrom(type))
        {
            return Add(type, parent, name);
        }
        if (typeof(UnityEngine.Object).IsAssignableFrom(type))
        {
            UnityEngine.Object asset = type == typeof(RenderTexture) ? new RenderTexture(64, 64, 24) : (UnityEngine.Object)Activator.CreateInstance(type);
            asset.name = name;
            return asset;
        }
        // A List field always gets a new list. It gets two entries only when its items are
        // UnityEngine.Object, named after the field plus 0 and 1, so "icons" gets "icons0" and
        // "icons1". Lists of any other item type stay empty.
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
        {
            IList list = (IList)Activator.CreateInstance(type);
            Type item = type.GetGenericArguments()[0];
            if (typeof(UnityEngine.Object).IsAssignableFrom(item))
            {
                for (int i = 0; i < 2; i++)
                {
                    list.Add(Make(item, parent, name + i));
                }
            }
            return list;
        }
        return null;
    }

    public static void Set(object target, string field, object value) => Field(target.GetType(), field).SetValue(target, value);

    public static object Get(object target, string field) => Field(target.GetType(), field).GetValue(target);

    /// <summary>
    /// Searches the given type and then each base type, so private fields of base classes are
    /// found. If no type matches, it throws MissingFieldException naming the runtime type.
    /// </summary>
    private static FieldInfo Field(Type type, string field)
    {
        for (Type t = type; t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(field, Fields);
            if (f != null)
            {
                return f;
            }
        }
        throw new MissingFieldException(type.Name, field);
    }
}
