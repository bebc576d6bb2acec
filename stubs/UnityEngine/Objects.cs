// Stand-in for the Unity engine (UnityEngine): objects, game objects, components and the transform hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TextAreaAttribute : Attribute { public TextAreaAttribute(int minLines, int maxLines) { } }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspectorAttribute : Attribute { }

    public class Object
    {
        string objectName;
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static T Instantiate<T>(T original) where T : Object
        {
            Transform source = (original as GameObject)?.transform ?? (original as Component)?.transform;
            return Instantiate(original, source.position, source.rotation);
        }

        /// <summary>Clones the whole hierarchy with its components; references inside it point at the clone.</summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = GameObject.CloneTree(source, map);
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform))
                    GameObject.CopyFields(c, (Component)pair.Value, map);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            copy.scene = SceneManager.Placement();
            copy.scene.roots.Add(copy);
            if (copy.activeInHierarchy) Engine.Activate(copy);
            return (T)map[original];
        }

        public static void Destroy(Object obj) { if (obj) Engine.destroyQueue.Add(obj); }
        public static void DestroyObject(Object obj) => Destroy(obj);
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = (target as GameObject) ?? (target as Component)?.gameObject;
            // A child object is left where it is without the warning Unity logs, since Unity only
            // keeps root objects.
            if (go == null || go.transform.parent != null) return;
            go.scene.roots.Remove(go);
            go.scene = SceneManager.dontDestroyOnLoad;
            go.scene.roots.Add(go);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool active = true;
        internal SceneData scene;      // set on roots only
        /// <summary>
        /// Any string is accepted here, while Unity throws when a tag not defined in the project is
        /// assigned.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public Transform transform { get; }

        /// <summary>Made while the engine builds a scene, it waits for the scene; otherwise it joins the active scene.</summary>
        public GameObject(string name = "New Game Object", params Type[] components) : this(SceneManager.Placement(), name, components) { }

        internal GameObject(SceneData home, string name, params Type[] components)
        {
            this.name = name;
            transform = (Transform)Activator.CreateInstance(components.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform));
            transform.go = this;
            this.components.Add(transform);
            scene = home;
            scene?.roots.Add(this);
            foreach (Type t in components.Where(t => t != typeof(RectTransform))) AddComponent(t);
        }

        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent != null ? transform.parent.gameObject.activeInHierarchy : scene != null && scene.loaded);
        internal SceneData rootScene => transform.parent != null ? transform.parent.gameObject.rootScene : scene;

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            Engine.ActiveChanged(this, was);
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c));
        public Component GetComponent(string type) => components.FirstOrDefault(c => c.GetType().Name == type);

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            if (activeInHierarchy) Collect(this, found);
            return found.ToArray();
        }
        static void Collect<T>(GameObject go, List<T> found)
        {
            found.AddRange(go.components.OfType<T>());
            foreach (Transform child in go.transform.children)
                if (child.gameObject.activeSelf) Collect(child.gameObject, found);
        }

        /// <summary>The components of type T on the active objects of every loaded scene, kept objects first.</summary>
        internal static List<T> Active<T>()
        {
            var found = new List<T>();
            foreach (SceneData scene in SceneManager.LoadedScenes())
                foreach (GameObject root in scene.roots)
                    if (root.activeSelf) Collect(root, found);
            return found;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.go = this;
            InitSerialized(c);
            components.Add(c);
            if (c is MonoBehaviour mb && activeInHierarchy && !SceneManager.Building) Engine.Wake(mb);
            return c;
        }

        /// <summary>As the inspector does: serialized strings, lists and arrays that were never set are empty, not null.</summary>
        static void InitSerialized(Component c)
        {
            if (!(c is MonoBehaviour)) return;
            foreach (FieldInfo f in Fields(c.GetType()))
            {
                if (f.GetValue(c) != null) continue;
                if (f.FieldType == typeof(string)) f.SetValue(c, "");
                else if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(f.FieldType));
            }
        }

        /// <summary>The fields a scene or prefab keeps: public ones of scripts, all of the engine's own components.</summary>
        static IEnumerable<FieldInfo> Fields(Type type)
        {
            bool script = typeof(MonoBehaviour).IsAssignableFrom(type);
            for (Type t = type; t != typeof(Component) && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && (!script || f.IsPublic)) yield return f;
        }

        internal static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(null, source.name + (map.Count == 0 ? "(Clone)" : ""), source.transform.GetType());
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.active = source.active;
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.CopyLocal(source.transform);
            foreach (Component c in source.components.Where(c => !(c is Transform)))
            {
                var clone = (Component)Activator.CreateInstance(c.GetType());
                clone.go = copy;
                copy.components.Add(clone);
                map[c] = clone;
            }
            foreach (Transform child in source.transform)
            {
                GameObject childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.parentT = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        internal static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour b) ((Behaviour)to).enabledField = b.enabledField;
            foreach (FieldInfo f in Fields(from.GetType()))
                f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map));
        }

        static object CopyValue(object value, Type type, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (value == null || type.IsValueType || value is string) return value;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), type.GetElementType(), map), i);
                return copy;
            }
            if (value is IList list && type.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list) copy.Add(CopyValue(item, type.GetGenericArguments()[0], map));
                return copy;
            }
            // A public field of a plain class type, a dictionary included, ends up null in the
            // clone here, overwriting its initializer; Unity instead copies [Serializable] classes
            // and leaves fields it does not serialize at their initializer value.
            return null; // plain classes are not serialized
        }

        /// <summary>Active objects only, in the kept (DontDestroyOnLoad) objects first, then the loaded scenes.</summary>
        public static GameObject Find(string name)
        {
            // A name containing '/' is matched literally here against a single object's name,
            // whereas Unity reads it as a path down the hierarchy.
            foreach (SceneData s in SceneManager.LoadedScenes())
                foreach (GameObject root in s.roots.ToList())
                {
                    GameObject found = FindIn(root, name);
                    if (found != null) return found;
                }
            return null;
        }
        static GameObject FindIn(GameObject go, string name)
        {
            if (!go.activeSelf) return null;
            if (go.name == name) return go;
            foreach (Transform child in go.transform)
            {
                GameObject found = FindIn(child.gameObject, name);
                if (found != null) return found;
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go.name; set => go.name = value; }
        public string tag { get => go.tag; set => go.tag = value; }
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(string type) => go.GetComponent(type);
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
    }

    public class Behaviour : Component
    {
        internal bool enabledField = true;
        public bool enabled
        {
            get => enabledField;
            set
            {
                if (enabledField == value) return;
                enabledField = value;
                if (this is MonoBehaviour mb && mb.awoken && gameObject.activeInHierarchy) Engine.Send(mb, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = this, routine = routine };
            Engine.Advance(co);
            if (!co.done) Engine.coroutines.Add(co);
            return co;
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPos;
        float localAngle;
        Vector3 scale = Vector3.one;

        public Vector3 localPosition { get => localPos; set => localPos = value; }
        public Quaternion localRotation { get => Quaternion.Euler(0, 0, localAngle); set => localAngle = value.angle; }
        public Vector3 localScale { get => scale; set => scale = value; }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        internal void CopyLocal(Transform from) { localPos = from.localPos; localAngle = from.localAngle; scale = from.scale; }

        float worldAngle => localAngle + (parentT?.worldAngle ?? 0);
        public Quaternion rotation
        {
            get => Quaternion.Euler(0, 0, worldAngle);
            set => localAngle = value.angle - (parentT?.worldAngle ?? 0);
        }

        // The world matrix: a 2x2 linear part (a b / c d), a translation and a z that adds up the parents.
        internal void World(out float a, out float b, out float c, out float d, out Vector3 t)
        {
            double rad = localAngle * Math.PI / 180;
            float cos = (float)Math.Cos(rad), sin = (float)Math.Sin(rad);
            float la = cos * scale.x, lb = -sin * scale.y, lc = sin * scale.x, ld = cos * scale.y;
            if (parentT == null) { a = la; b = lb; c = lc; d = ld; t = localPos; return; }
            parentT.World(out float pa, out float pb, out float pc, out float pd, out Vector3 pt);
            a = pa * la + pb * lc; b = pa * lb + pb * ld; c = pc * la + pd * lc; d = pc * lb + pd * ld;
            t = new Vector3(pa * localPos.x + pb * localPos.y + pt.x, pc * localPos.x + pd * localPos.y + pt.y, pt.z + localPos.z);
        }

        public Vector3 position
        {
            get { World(out _, out _, out _, out _, out Vector3 t); return t; }
            set
            {
                if (parentT == null) { localPos = value; return; }
                parentT.World(out float a, out float b, out float c, out float d, out Vector3 t);
                float det = a * d - b * c, x = value.x - t.x, y = value.y - t.y;
                localPos = new Vector3((d * x - b * y) / det, (a * y - c * x) / det, value.z - t.z);
            }
        }

        public Vector2 TransformPoint(Vector2 p)
        {
            World(out float a, out float b, out float c, out float d, out Vector3 t);
            return new Vector2(a * p.x + b * p.y + t.x, c * p.x + d * p.y + t.y);
        }

        public Vector3 lossyScale
        {
            get { Vector3 p = parentT?.lossyScale ?? Vector3.one; return new Vector3(p.x * scale.x, p.y * scale.y, p.z * scale.z); }
        }

        public Transform parent { get => parentT; set => SetParent(value); }

        /// <summary>Keeps the world position and rotation, as Unity's SetParent does by default.</summary>
        public void SetParent(Transform newParent)
        {
            if (newParent == parentT) return;
            bool was = gameObject.activeInHierarchy;
            Vector3 pos = position;
            float angle = worldAngle;
            Vector3 lossy = lossyScale;
            SceneData oldScene = gameObject.rootScene;
            if (parentT != null) parentT.children.Remove(this); else gameObject.scene?.roots.Remove(gameObject);
            parentT = newParent;
            if (newParent != null) { newParent.children.Add(this); gameObject.scene = null; }
            else { gameObject.scene = oldScene; oldScene?.roots.Add(gameObject); }
            position = pos;
            localAngle = angle - (parentT?.worldAngle ?? 0);
            Vector3 p = parentT?.lossyScale ?? Vector3.one;
            scale = new Vector3(lossy.x / p.x, lossy.y / p.y, lossy.z / p.z);
            Engine.ActiveChanged(gameObject, was);
        }

        public void SetSiblingIndex(int index)
        {
            List<Transform> list = parentT?.children;
            // A root object keeps its place here, whereas Unity reorders the root objects of its
            // scene.
            if (list == null) return;
            list.Remove(this);
            list.Insert(Math.Min(index, list.Count), this);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }
}
