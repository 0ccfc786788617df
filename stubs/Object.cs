// Stand-in for the Unity engine: objects, components, the hierarchy, Instantiate and Destroy.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// SetActive here only sets the flag; Unity also runs OnEnable or OnDisable on the object's
    /// behaviours when the state changes.
    /// </summary>
    public class Object
    {
        public string name;

        public static T Instantiate<T>(T original) where T : Object
        {
            return Clone(original);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            T clone = Clone(original);
            Transform t = clone is GameObject g ? g.transform : ((Component)(Object)clone).transform;
            t.SetParent(parent);
            t.position = position;
            t.rotation = rotation;
            return clone;
        }

        /// <summary>
        /// Copies the whole hierarchy with its components, then points each field that held a part
        /// of the original at the same part of the copy.
        /// </summary>
        static T Clone<T>(T original) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            Copy(source, null, map);
            foreach (Component c in map.Values.OfType<Component>())
            {
                for (System.Type type = c.GetType(); type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
                {
                    foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.GetValue(c) is Object o && map.TryGetValue(o, out Object own))
                        {
                            f.SetValue(c, own);
                        }
                    }
                }
            }
            map[source].name = source.name + "(Clone)";
            Engine.Awaken();
            return (T)map[original];
        }

        static void Copy(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag, layer = source.layer, active = source.active };
            go.transform.SetParent(parent);
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source.components.Where(c => !(c is Transform)))
            {
                Component copy = c.Copy();
                copy.gameObject = go;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children)
            {
                Copy(child.gameObject, go.transform, map);
            }
        }

        public static void Destroy(Object obj)
        {
            Engine.Doomed.Add(obj);
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        public Transform transform;
        internal bool active = true;
        internal List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.Objects.Add(this);
        }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            active = value;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T GetComponentInChildren<T>()
        {
            // This search also returns components on inactive children, unlike Unity, which by
            // default returns only components found on active GameObjects.
            return transform.children.Aggregate(GetComponent<T>(), (found, c) => found != null ? found : c.gameObject.GetComponentInChildren<T>());
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T { gameObject = this };
            components.Add(c);
            return c;
        }

        public static GameObject Find(string name)
        {
            // Unity treats a name containing '/' as a path through the hierarchy; this stub
            // compares the whole string with each name.
            return Engine.Objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        internal bool awoken, started;

        public Transform transform { get { return gameObject.transform; } }

        public string tag { get { return gameObject.tag; } }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return gameObject.GetComponentInChildren<T>();
        }

        internal Component Copy()
        {
            // MemberwiseClone copies every field, private ones too, and leaves lists and other
            // reference fields shared with the original. Unity copies only serialized fields and
            // gives the clone its own lists.
            var c = (Component)MemberwiseClone();
            c.awoken = c.started = false;
            return c;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public void Invoke(string methodName, float time)
        {
            Engine.Invokes.Add(new Engine.Job { Owner = this, Method = methodName, Time = time });
        }

        /// <summary>Runs the routine to its first yield now, then once a frame at the frame's end.</summary>
        public void StartCoroutine(IEnumerator routine)
        {
            // Unity's StartCoroutine returns a Coroutine handle; this one returns nothing.
            if (routine.MoveNext())
            {
                Engine.Routines.Add(new Engine.Job { Owner = this, Body = routine, Frame = Engine.FrameCount });
            }
        }
    }

    public class WaitForEndOfFrame
    {
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Transform parent;
        internal List<Transform> children = new List<Transform>();

        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + parent.rotation * localPosition; }
            set { localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position); }
        }

        public Quaternion rotation
        {
            get { return parent == null ? localRotation : parent.rotation * localRotation; }
            set { localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Vector3 right { get { return rotation * Vector3.right; } }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 d = worldPosition - position;
            rotation = Quaternion.Euler(-Mathf.Asin(d.y / d.magnitude) * Mathf.Rad2Deg, Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg, 0);
        }

        /// <summary>Keeps the world position and rotation, as Unity's default does.</summary>
        public void SetParent(Transform p)
        {
            if (p == parent)
            {
                return;
            }
            Vector3 pos = position;
            Quaternion rot = rotation;
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
            position = pos;
            rotation = rot;
        }
    }
}
