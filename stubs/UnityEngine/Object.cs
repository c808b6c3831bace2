// Stand-in for the Unity engine: objects, components, behaviours and the transform hierarchy,
// holding only what the game's scripts call. Nothing is drawn. The frame loop is in Host.cs.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Base of every engine object. A destroyed object compares equal to null and converts to
    /// false, as in Unity.
    /// </summary>
    public class Object
    {
        internal bool mIsDestroyed;

        /// <summary>
        /// Each object keeps its own name here, so a component's name is separate from its
        /// GameObject's. In Unity, a component's name reads and writes the GameObject's name.
        /// </summary>
        public string name { get; set; }

        public static bool operator ==(Object a, Object b)
        {
            bool isANull = IsNull(a);
            bool isBNull = IsNull(b);
            return (isANull || isBNull) ? (isANull && isBNull) : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public override bool Equals(object other)
        {
            return this == (other as Object);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.mIsDestroyed;
        }

        /// <summary>
        /// Keeps the root of the object's hierarchy through SceneManager.LoadScene.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject gameObject = (target as GameObject) ?? ((Component)target).gameObject;
            gameObject.transform.GetRoot().gameObject.mIsKeptOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            Object[] found = FindObjectsOfType(typeof(T));
            return found.Length > 0 ? (T)found[0] : null;
        }

        /// <summary>
        /// Components of the given type on active objects. The array is of that type, so it can be
        /// cast to it.
        /// </summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            // Only components are searched, so asking for GameObject gives an empty array in this
            // stub, while Unity returns the active GameObjects.
            List<Component> found = new List<Component>();
            foreach (GameObject gameObject in Host.mObjects)
            {
                if (gameObject.activeInHierarchy)
                {
                    found.AddRange(gameObject.mComponents.FindAll(c => type.IsInstanceOfType(c)));
                }
            }
            Object[] result = (Object[])Array.CreateInstance(type, found.Count);
            found.ToArray().CopyTo(result, 0);
            return result;
        }
    }

    public class GameObject : Object
    {
        internal List<Component> mComponents = new List<Component>();
        internal bool mIsActiveSelf = true;
        internal bool mIsKeptOnLoad;
        private Transform mTransform;

        public GameObject() : this("New Game Object")
        {
        }

        /// <summary>
        /// Every object gets a RectTransform, so UI code can cast its transform.
        /// </summary>
        public GameObject(string name)
        {
            this.name = name;
            Host.mObjects.Add(this);
            mTransform = AddComponent<RectTransform>();
        }

        /// <summary>
        /// Any string is accepted here, while Unity throws when the tag is not defined.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public Transform transform
        {
            get { return mTransform; }
        }

        public bool activeSelf
        {
            get { return mIsActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get { return mIsActiveSelf && (mTransform.parent == null || mTransform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            // Only Awake runs in this stub. Unity also calls OnEnable or OnDisable on the object's
            // behaviours when the active state changes.
            mIsActiveSelf = value;
            AwakeTree();
        }

        /// <summary>
        /// Calls Awake on the behaviours of this object and its children that have become active
        /// for the first time.
        /// </summary>
        internal void AwakeTree()
        {
            if (activeInHierarchy)
            {
                foreach (Component component in mComponents.ToArray())
                {
                    if (component is MonoBehaviour behaviour)
                    {
                        behaviour.AwakeOnce();
                    }
                }
                foreach (Transform child in mTransform.mChildren.ToArray())
                {
                    child.gameObject.AwakeTree();
                }
            }
        }

        /// <summary>
        /// Also calls non-public constructors, as Unity does.
        /// </summary>
        public T AddComponent<T>() where T : Component
        {
            T component = (T)Activator.CreateInstance(typeof(T), true);
            component.mGameObject = this;
            mComponents.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                Host.mBehaviours.Add(behaviour);
                if (activeInHierarchy)
                {
                    behaviour.AwakeOnce();
                }
            }
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in mComponents)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component component in mComponents)
            {
                if (component is T item)
                {
                    found.Add(item);
                }
            }
            return found.ToArray();
        }

        /// <summary>
        /// Searches this object first, then its children depth first; inactive objects are skipped
        /// unless includeInactive.
        /// </summary>
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            AddComponentsInChildren(found, includeInactive);
            return found.Count > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>();
            GetComponentsInChildren(found);
            return found.ToArray();
        }

        public void GetComponentsInChildren<T>(List<T> results)
        {
            results.Clear();
            AddComponentsInChildren(results, false);
        }

        private void AddComponentsInChildren<T>(List<T> results, bool includeInactive)
        {
            if (activeInHierarchy || includeInactive)
            {
                results.AddRange(GetComponents<T>());
                foreach (Transform child in mTransform.mChildren)
                {
                    child.gameObject.AddComponentsInChildren(results, includeInactive);
                }
            }
        }

        /// <summary>
        /// Searches this object first, then its parents; inactive objects are skipped.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform current = mTransform; current != null; current = current.parent)
            {
                T found = current.gameObject.GetComponent<T>();
                if (current.gameObject.activeInHierarchy && found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        /// <summary>
        /// Only active objects are found.
        /// </summary>
        public static GameObject Find(string name)
        {
            // The name is compared whole here, while Unity treats a name that contains '/' as a
            // path down the hierarchy.
            return Host.mObjects.Find(o => o.activeInHierarchy && o.name == name);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that is not defined gives null here, unlike Unity, which throws.
            return Host.mObjects.Find(o => o.activeInHierarchy && o.tag == tag);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // A tag that is not defined gives an empty array here, unlike Unity, which throws.
            return Host.mObjects.FindAll(o => o.activeInHierarchy && o.tag == tag).ToArray();
        }

        /// <summary>
        /// With isNotified false (the host's reset) no OnDestroy is called.
        /// </summary>
        internal void DestroyTree(bool isNotified)
        {
            if (mIsDestroyed)
            {
                return;
            }
            foreach (Transform child in mTransform.mChildren.ToArray())
            {
                child.gameObject.DestroyTree(isNotified);
            }
            foreach (Component component in mComponents)
            {
                component.DestroyComponent(isNotified);
            }
            mTransform.SetParent(null);
            mIsDestroyed = true;
            Host.mObjects.Remove(this);
        }
    }

    public class Component : Object
    {
        internal GameObject mGameObject;

        public GameObject gameObject
        {
            get { return mGameObject; }
        }

        public Transform transform
        {
            get { return mGameObject.transform; }
        }

        public string tag
        {
            get { return mGameObject.tag; }
        }

        public T GetComponent<T>()
        {
            return mGameObject.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return mGameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return mGameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return mGameObject.GetComponentsInChildren<T>();
        }

        public void GetComponentsInChildren<T>(List<T> results)
        {
            mGameObject.GetComponentsInChildren(results);
        }

        public T GetComponentInParent<T>()
        {
            return mGameObject.GetComponentInParent<T>();
        }

        internal virtual void DestroyComponent(bool isNotified)
        {
            mIsDestroyed = true;
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// This is a plain flag here: changing it calls neither OnEnable nor OnDisable, both of
        /// which Unity calls.
        /// </summary>
        public bool enabled { get; set; } = true;

        internal bool IsActiveAndEnabled()
        {
            return enabled && mGameObject.activeInHierarchy;
        }
    }

    /// <summary>
    /// Its Awake, Start, Update, OnGUI and OnDestroy, private or not, are called by name as Unity
    /// does (see Host).
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        private static Dictionary<(Type, string), MethodInfo> mMethodCache = new Dictionary<(Type, string), MethodInfo>();

        internal bool mIsAwoken;
        internal bool mIsStarted;

        /// <summary>
        /// Calls the named method once Time.time has advanced by time seconds.
        /// </summary>
        public void Invoke(string methodName, float time)
        {
            Host.mInvokes.Add((this, methodName, Time.time + time));
        }

        internal void AwakeOnce()
        {
            if (!mIsAwoken)
            {
                mIsAwoken = true;
                SendMessage("Awake");
            }
        }

        internal override void DestroyComponent(bool isNotified)
        {
            if (isNotified && mIsAwoken && !mIsDestroyed)
            {
                SendMessage("OnDestroy");
            }
            base.DestroyComponent(isNotified);
        }

        /// <summary>
        /// Calls the parameterless method of that name, if the script has one. As in Unity, an
        /// exception it throws is printed to standard error and the frame goes on.
        /// </summary>
        internal void SendMessage(string methodName)
        {
            Type type = GetType();
            if (!mMethodCache.TryGetValue((type, methodName), out MethodInfo method))
            {
                for (Type current = type; method == null && current != typeof(MonoBehaviour); current = current.BaseType)
                {
                    method = current.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                mMethodCache[(type, methodName)] = method;
            }
            if (method != null)
            {
                try
                {
                    ((Action)Delegate.CreateDelegate(typeof(Action), this, method))();
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                }
            }
        }
    }

    public class Transform : Component
    {
        internal List<Transform> mChildren = new List<Transform>();
        private Transform mParent;

        public Vector3 localPosition { get; set; }

        public Vector3 localScale { get; set; } = Vector3.one;

        /// <summary>
        /// The value is stored as given, with no parent rotation combined in, while Unity's
        /// rotation is the world rotation that includes every parent's.
        /// </summary>
        public Quaternion rotation { get; set; } = Quaternion.identity;

        public Transform parent
        {
            get { return mParent; }
        }

        public int childCount
        {
            get { return mChildren.Count; }
        }

        public Transform GetChild(int index)
        {
            return mChildren[index];
        }

        public void SetParent(Transform parent)
        {
            if (mParent != null)
            {
                mParent.mChildren.Remove(this);
            }
            // The local position, scale and rotation stay unchanged here, while Unity's
            // SetParent(parent) by default adjusts them so that the world pose is kept.
            mParent = parent;
            if (parent != null)
            {
                parent.mChildren.Add(this);
                gameObject.AwakeTree();
            }
        }

        /// <summary>
        /// Rotates by Euler angles in degrees, in local space.
        /// </summary>
        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            rotation = rotation * Quaternion.Euler(xAngle, yAngle, zAngle);
        }

        internal Transform GetRoot()
        {
            return mParent == null ? this : mParent.GetRoot();
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }

        public Vector2 anchorMin { get; set; }

        public Vector2 anchorMax { get; set; }
    }
}
