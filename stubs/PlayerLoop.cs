// Stand-in for the Unity engine's player loop, not the engine itself: it runs the scripts' Awake,
// Start, Update and coroutines as the engine does, one frame a call to Frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        internal class Routine
        {
            public IEnumerator steps;
            public float wait;
            public int frame;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        static int frameCount;

        /// <summary>
        /// Runs one frame of deltaTime seconds: on each behaviour of an active GameObject, Start
        /// before its first Update, then Update; then the coroutines waiting for this frame. Destroyed
        /// GameObjects leave at its end.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            frameCount++;
            var behaviours = objects.Where(o => o.activeSelf && !o.destroyed).SelectMany(o => o.GetComponents<MonoBehaviour>()).ToArray();
            foreach (var behaviour in behaviours)
            {
                if (!behaviour.started)
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
                Call(behaviour, "Update");
            }
            foreach (var behaviour in behaviours)
            {
                foreach (var routine in behaviour.routines.ToArray())
                {
                    // A routine started or resumed in this frame waits for the next one.
                    if (behaviour.routines.Contains(routine) && routine.frame < frameCount && (routine.wait -= deltaTime) <= 0)
                    {
                        Step(behaviour, routine);
                    }
                }
            }
            objects.RemoveAll(o => o.destroyed);
        }

        /// <summary>
        /// Ends every GameObject, so that a new session starts from an empty scene.
        /// </summary>
        public static void Clear() => objects.Clear();

        internal static void Awake(Component component)
        {
            if (component is MonoBehaviour behaviour && !behaviour.awoken)
            {
                behaviour.awoken = true;
                Call(behaviour, "Awake");
            }
        }

        /// <summary>
        /// Runs the routine up to its first yield at once, as the engine does.
        /// </summary>
        internal static void StartCoroutine(MonoBehaviour behaviour, IEnumerator steps)
        {
            var routine = new Routine { steps = steps };
            behaviour.routines.Add(routine);
            Step(behaviour, routine);
        }

        /// <summary>
        /// WaitForSeconds waits that much game time; anything else, null among them, one frame.
        /// </summary>
        static void Step(MonoBehaviour behaviour, Routine routine)
        {
            routine.frame = frameCount;
            bool more;
            try
            {
                more = routine.steps.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                more = false;
            }
            if (!more)
            {
                behaviour.routines.Remove(routine);
                return;
            }
            routine.wait = routine.steps.Current is WaitForSeconds wait ? wait.seconds : 0;
        }

        /// <summary>
        /// The engine calls these methods public or private, wherever in the class hierarchy they
        /// are declared, and runs one that returns IEnumerator as a coroutine.
        /// </summary>
        static void Call(MonoBehaviour behaviour, string name)
        {
            const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var type = behaviour.GetType(); type != null; type = type.BaseType)
            {
                var method = type.GetMethod(name, Declared, null, Type.EmptyTypes, null);
                if (method == null)
                {
                    continue;
                }
                try
                {
                    if (method.Invoke(behaviour, null) is IEnumerator steps)
                    {
                        StartCoroutine(behaviour, steps);
                    }
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogError(e.InnerException);
                }
                return;
            }
        }
    }
}
