// Stand-in for the Unity engine (objects and components): only the members the game's scripts
// and the player call, behaving as Unity documents them. Not the engine itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Objects and components that keep Unity's rule that a destroyed object equals null. A
    /// non-asset GameObject is enrolled with Host as soon as it is made, and Instantiate copies a
    /// whole tree, pointing fields at the copies. Transforms have position and scale but no
    /// rotation.
    /// </summary>
    public class Object
    {
        private string objectName;

        internal bool destroyed;

        public string name
        {
            // A component reports its GameObject's name, but setting a component's name does not
            // rename the GameObject, unlike Unity.
            get { Component c = this as Component; return c != null && !ReferenceEquals(c.gameObject, null) ? c.gameObject.name : objectName; }
            set { objectName = value; }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return o != null; }

        public override bool Equals(object other) { return ReferenceEquals(this, other); }

        public override int GetHashCode() { return base.GetHashCode(); }

        public override string ToString() { return name; }

        public static T Instantiate<T>(T original) where T : Object
        {
            // Only a GameObject can be cloned here; Unity also clones from a component and returns
            // that component's copy.
            GameObject source = original as GameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = source.CloneTree(map);
            copy.name = source.name + "(Clone)";
            foreach (Object clone in map.Values)
            {
                if (clone is Component && !(clone is Transform))
                {
                    Remap(clone, map);
                }
            }
            Host.Register(copy);
            return map[original] as T;
        }

        private static void Remap(Object clone, Dictionary<Object, Object> map)
        {
            for (Type t = clone.GetType(); t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Only fields holding a single object are pointed at the copies; arrays and
                    // lists keep the originals, whereas Unity remaps those too.
                    Object value = field.GetValue(clone) as Object;
                    Object mapped;
                    if (!ReferenceEquals(value, null) && map.TryGetValue(value, out mapped))
                    {
                        field.SetValue(clone, mapped);
                    }
                }
            }
        }

        internal Object ShallowCopy() { return (Object)MemberwiseClone(); }

        public static void Destroy(Object obj)
        {
            // Only a GameObject can be destroyed here; Unity can also remove a single component.
            Host.destroyQueue.Add((GameObject)obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            ((GameObject)target).dontDestroy = true;
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in Host.LiveObjects())
            {
                foreach (Component c in go.components)
                {
                    if (type.IsInstanceOfType(c))
                    {
                        return c;
                    }
                }
            }
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isAsset;
        internal bool registered;
        internal bool dontDestroy;

        public string tag = "Untagged";
        public Transform transform;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            isAsset = Host.CreatingAssets;
            transform = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            Attach(transform);
            foreach (Type type in components)
            {
                if (type != typeof(RectTransform))
                {
                    AddComponent(type);
                }
            }
            if (!isAsset)
            {
                Host.Register(this);
            }
        }

        private GameObject()
        {
        }

        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public GameObject gameObject { get { return this; } }

        public void SetActive(bool value)
        {
            if (value == activeSelf)
            {
                return;
            }
            bool was = activeInHierarchy;
            activeSelf = value;
            if (was != activeInHierarchy && registered)
            {
                Host.Propagate(this, !was);
            }
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T)
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            var found = new List<T>();
            foreach (Component c in components)
            {
                if (c is T)
                {
                    found.Add((T)(object)c);
                }
            }
            return found.ToArray();
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            Attach(c);
            if (c is MonoBehaviour && activeInHierarchy && registered)
            {
                Host.Activate((MonoBehaviour)c);
            }
            return c;
        }

        private void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        internal GameObject CloneTree(Dictionary<Object, Object> map)
        {
            var copy = new GameObject { name = name, tag = tag, activeSelf = activeSelf };
            map[this] = copy;
            foreach (Component c in components)
            {
                Component cc = (Component)c.ShallowCopy();
                cc.ResetCopy();
                cc.gameObject = copy;
                copy.components.Add(cc);
                map[c] = cc;
            }
            copy.transform = (Transform)map[transform];
            foreach (Transform child in transform.children)
            {
                child.gameObject.CloneTree(map).transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            GameObject[] found = FindGameObjectsWithTag(tag);
            return found.Length > 0 ? found[0] : null;
        }

        /// <summary>
        /// A tag that is not defined just finds nothing here; Unity throws for it.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var found = new List<GameObject>();
            foreach (GameObject go in Host.LiveObjects())
            {
                if (go.tag == tag)
                {
                    found.Add(go);
                }
            }
            return found.ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public string tag { get { return gameObject.tag; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }

        /// <summary>Clears what a copy made by Instantiate must not share with its original.</summary>
        internal virtual void ResetCopy()
        {
        }
    }

    public class Transform : Component
    {
        private Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);

        internal override void ResetCopy()
        {
            parentTransform = null;
            children = new List<Transform>();
        }

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) { return children[index]; }

        /// <summary>World position: the parent's world position plus the local position times the parents' scale.</summary>
        public Vector3 position
        {
            get
            {
                if (parentTransform == null)
                {
                    return localPosition;
                }
                Vector3 s = parentTransform.lossyScale;
                return parentTransform.position + new Vector3(localPosition.x * s.x, localPosition.y * s.y, localPosition.z);
            }
            set
            {
                if (parentTransform == null)
                {
                    localPosition = value;
                    return;
                }
                Vector3 s = parentTransform.lossyScale;
                Vector3 d = value - parentTransform.position;
                localPosition = new Vector3(d.x / s.x, d.y / s.y, d.z);
            }
        }

        internal Vector3 lossyScale
        {
            get
            {
                Vector3 s = parentTransform == null ? new Vector3(1, 1, 1) : parentTransform.lossyScale;
                // The z scale is always 1, so position and size follow only the x and y scale.
                return new Vector3(s.x * localScale.x, s.y * localScale.y, 1);
            }
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 world = position;
            bool was = gameObject.activeInHierarchy;
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            parentTransform = p;
            if (p != null)
            {
                p.children.Add(this);
            }
            if (worldPositionStays)
            {
                position = world;
            }
            if (was != gameObject.activeInHierarchy && gameObject.registered)
            {
                Host.Propagate(gameObject, !was);
            }
        }

        /// <summary>Moves by translation in world units; with no rotation, Space.Self and Space.World move alike.</summary>
        public void Translate(Vector3 translation, Space relativeTo)
        {
            position = position + translation;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            // Anchors and pivot are not modelled: the anchored position is simply the local
            // position.
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal object waitingFor;
        internal double resumeAt;
        internal int yieldFrame;
        internal bool done;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awakened;
        internal bool live;
        internal bool started;

        internal override void ResetCopy()
        {
            awakened = live = started = false;
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine { routine = routine, owner = this };
            Host.coroutines.Add(co);
            Host.Advance(co);
            return co;
        }

        public void StopCoroutine(Coroutine co)
        {
            if (co != null)
            {
                co.done = true;
            }
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine co in Host.coroutines)
            {
                if (co.routine == routine)
                {
                    co.done = true;
                }
            }
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;

        internal virtual bool Contains(Vector2 point) { return false; }

        internal virtual bool Overlaps(Collider2D other) { return false; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        private void Box(out float minX, out float minY, out float maxX, out float maxY)
        {
            Vector3 c = transform.position;
            Vector3 s = transform.lossyScale;
            float w = size.x * s.x / 2, h = size.y * s.y / 2;
            minX = c.x - w;
            maxX = c.x + w;
            minY = c.y - h;
            maxY = c.y + h;
        }

        internal override bool Contains(Vector2 p)
        {
            float minX, minY, maxX, maxY;
            Box(out minX, out minY, out maxX, out maxY);
            return p.x >= minX && p.x <= maxX && p.y >= minY && p.y <= maxY;
        }

        internal override bool Overlaps(Collider2D other)
        {
            var box = other as BoxCollider2D;
            if (box == null)
            {
                return false;
            }
            float ax0, ay0, ax1, ay1, bx0, by0, bx1, by1;
            Box(out ax0, out ay0, out ax1, out ay1);
            box.Box(out bx0, out by0, out bx1, out by1);
            return ax0 <= bx1 && bx0 <= ax1 && ay0 <= by1 && by0 <= ay1;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;

        /// <summary>The sprite's size in world units before scale.</summary>
        public Vector2 size = new Vector2(1, 1);

        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                // These bounds hold only a size; Unity's bounds also have a world-space centre.
                return new Bounds { size = new Vector3(size.x * s.x, size.y * s.y, 0) };
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class Animator : Behaviour
    {
        private Dictionary<string, object> parameters = new Dictionary<string, object>();

        internal override void ResetCopy() { parameters = new Dictionary<string, object>(parameters); }

        public void SetFloat(string name, float value) { parameters[name] = value; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public void SetBool(string name, bool value) { parameters[name] = value; }

        public int GetInteger(string name) { return parameters.TryGetValue(name, out object v) ? (int)v : 0; }
        public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && (bool)v; }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool mute;

        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying stays true until Pause or Stop is called, since no clip is ever played to its
        /// end, and PlayOneShot does nothing.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Pause() { isPlaying = false; }
        public void Stop() { isPlaying = false; }

        public void PlayOneShot(AudioClip clip)
        {
        }
    }

    public class Sprite : Object
    {
    }

    public class TextAsset : Object
    {
        public string text;
    }
}
