// Part of the stand-in for the Unity engine, and no engine API: plays the scene one frame at a
// time, as the engine's player loop would, for the example and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.AI;

namespace UnityEngine
{
    public static class SceneDriver
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour owner, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static readonly List<(Object obj, float time)> pending = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static int frameCount;

        /// <summary>
        /// Plays one frame: Start for new components, contacts, Update, agents, then coroutines,
        /// Invokes and the destructions that are due.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            frameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            foreach (Behaviour b in Live<Behaviour>().Where(b => b.awoken && !b.started))
            {
                if (b.isActiveAndEnabled)
                {
                    b.started = true;
                    if (Send(b, "Start") is IEnumerator routine)
                    {
                        ((MonoBehaviour)b).StartCoroutine(routine);
                    }
                }
            }
            Physics.Contacts();
            foreach (Behaviour b in Live<Behaviour>().Where(b => b.started))
            {
                if (b.isActiveAndEnabled)
                {
                    Send(b, "Update");
                }
            }
            foreach (NavMeshAgent agent in Live<NavMeshAgent>().Where(a => a.enabled))
            {
                agent.Move(deltaTime);
            }
            foreach (Coroutine c in coroutines.Where(c => c.frame < frameCount && c.resumeAt <= Time.time).ToList())
            {
                if (coroutines.Contains(c))
                {
                    Step(c);
                }
            }
            foreach (var due in invokes.Where(i => i.time <= Time.time).ToList())
            {
                invokes.Remove(due);
                if (due.owner)
                {
                    Send(due.owner, due.method);
                }
            }
            foreach (var due in pending.Where(p => p.time <= Time.time).ToList())
            {
                pending.Remove(due);
                Remove(due.obj);
            }
        }

        /// <summary>Plays frames of deltaTime for the given seconds.</summary>
        public static void Play(float seconds, float deltaTime = 0.125f)
        {
            for (int i = (int)MathF.Round(seconds / deltaTime); i > 0; i--)
            {
                Frame(deltaTime);
            }
        }

        /// <summary>Removes every object and restarts the clock.</summary>
        public static void Clear()
        {
            foreach (GameObject g in objects.ToList())
            {
                Remove(g);
            }
            objects.Clear();
            coroutines.Clear();
            invokes.Clear();
            pending.Clear();
            Physics.Clear();
            Time.time = 0f;
            frameCount = 0;
        }

        /// <summary>Sets a serialized field, private ones included, as a scene load does.</summary>
        public static void SetField(object target, string field, object value)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, Members);
                if (f != null)
                {
                    f.SetValue(target, value);
                    return;
                }
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        /// <summary>Makes a built (inactive) object a prefab: out of the scene, copied active by Instantiate.</summary>
        public static GameObject Prefab(GameObject built)
        {
            built.asset = true;
            built.activeSelf = true;
            return built;
        }

        internal static List<T> Live<T>()
        {
            return objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToList();
        }

        // Life-cycle messages are found by name, whatever their access.
        internal static object Send(Component c, string message, params object[] args)
        {
            if (!messages.TryGetValue((c.GetType(), message), out MethodInfo method))
            {
                for (Type t = c.GetType(); method == null && t != typeof(Object); t = t.BaseType)
                {
                    method = t.GetMethod(message, Members);
                }
                messages[(c.GetType(), message)] = method;
            }
            // Exceptions thrown by a message come out unwrapped and leave Frame at once, so later
            // behaviours and the remaining steps of that frame do not run; Unity instead logs an
            // exception from a message and goes on with the other scripts.
            return method?.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        internal static void Wake(Component c)
        {
            if (!c.awoken)
            {
                c.awoken = true;
                Send(c, "Awake");
            }
            if (c is Behaviour b && b.enabled && c.go.activeInHierarchy)
            {
                Send(c, "OnEnable");
            }
        }

        internal static void Activate(GameObject g, bool on)
        {
            foreach (Component c in g.components.ToList())
            {
                if (g.activeInHierarchy != on)
                {
                    return;
                }
                if (on)
                {
                    Wake(c);
                }
                else if (c.awoken && c is Behaviour b && b.enabled)
                {
                    Send(c, "OnDisable");
                }
            }
            foreach (Transform child in g.transform.children.ToList())
            {
                if (child.go.activeSelf)
                {
                    Activate(child.go, on);
                }
            }
            coroutines.RemoveAll(c => !c.owner.go.activeInHierarchy);
        }

        internal static void Step(Coroutine c)
        {
            if (c.routine.MoveNext() && !c.done)
            {
                c.frame = frameCount;
                // Only WaitForSeconds delays a coroutine here; any other yielded value, a nested
                // IEnumerator or another yield instruction included, resumes it on the next frame,
                // whereas Unity runs a yielded IEnumerator as a nested coroutine and waits for it
                // to finish.
                c.resumeAt = Time.time + (c.routine.Current is WaitForSeconds wait ? wait.seconds : 0f);
                if (!coroutines.Contains(c))
                {
                    coroutines.Add(c);
                }
            }
            else
            {
                c.done = true;
                coroutines.Remove(c);
            }
        }

        static void Remove(Object obj)
        {
            if (!obj)
            {
                return;
            }
            if (obj is GameObject g)
            {
                if (g.activeInHierarchy)
                {
                    Activate(g, false);
                }
                foreach (GameObject d in g.Tree().ToList())
                {
                    d.destroyed = true;
                    d.components.ForEach(c => c.destroyed = true);
                    objects.Remove(d);
                }
                g.transform.parent?.children.Remove(g.transform);
            }
            else if (obj is Component c)
            {
                if (c is Behaviour b && b.isActiveAndEnabled)
                {
                    Send(c, "OnDisable");
                }
                c.go.components.Remove(c);
                c.destroyed = true;
            }
            obj.destroyed = true;
            coroutines.RemoveAll(r => r.owner.destroyed);
        }

        // Copies the object with its children and components; component fields that referred
        // inside the original point at the copies.
        internal static GameObject Copy(GameObject original, Vector3 position, Quaternion rotation)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = Clone(original, null, map);
            foreach (Component c in map.Values.OfType<Component>())
            {
                for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(Members))
                    {
                        if (f.GetValue(c) is Object value && map.TryGetValue(value, out Object mapped))
                        {
                            f.SetValue(c, mapped);
                        }
                    }
                }
            }
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            copy.activeSelf = original.activeSelf;
            if (copy.activeInHierarchy)
            {
                Activate(copy, true);
            }
            return copy;
        }

        static GameObject Clone(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(original.name) { tag = original.tag, activeSelf = parent != null && original.activeSelf };
            copy.transform.parent = parent;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (Component c in original.components.Skip(1))
            {
                Component component = (Component)c.Clone();
                component.go = copy;
                component.awoken = component.started = false;
                copy.components.Add(component);
                map[c] = component;
            }
            foreach (Transform child in original.transform.children)
            {
                Clone(child.go, copy.transform, map);
            }
            return copy;
        }
    }
}
