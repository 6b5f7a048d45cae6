// Stand-in for UnityEngine.MonoBehaviour (Unity engine): a script; its Awake/OnEnable/Start/Update/...
// methods are called by name by the frame loop (Lifecycle), and it runs coroutines.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_EnableCalled;
        internal bool m_Started;
        internal bool m_StartQueued;
        internal bool m_PendingRefresh;
        internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

        // Runs the routine now up to its first yield, then on in the frame loop. Refused on an inactive object.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new System.NullReferenceException("routine is null");
            }
            if (m_Destroyed || (object)m_GameObject == null || !m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            m_Coroutines.Add(c);
            Lifecycle.Coroutines.Add(c);
            c.Step();
            return c;
        }

        // Starts the parameterless IEnumerator method of that name.
        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = Lifecycle.FindMethod(GetType(), methodName);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return StartCoroutine((IEnumerator)m.Invoke(this, null));
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.owner == this)
            {
                routine.Finish();
            }
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in m_Coroutines.ToArray())
            {
                if (c.root == routine)
                {
                    c.Finish();
                }
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in m_Coroutines.ToArray())
            {
                c.Finish();
            }
        }

        // Calls the method of that name after time seconds, then every repeatRate seconds, while the object is active.
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            MethodInfo m = Lifecycle.FindMethod(GetType(), methodName);
            if (m == null)
            {
                Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + methodName + " couldn't be called.");
                return;
            }
            StartCoroutine(Repeat(m, time, repeatRate));
        }

        private IEnumerator Repeat(MethodInfo m, float time, float repeatRate)
        {
            yield return new WaitForSeconds(time);
            while (true)
            {
                Lifecycle.Call(this, m);
                yield return new WaitForSeconds(repeatRate);
            }
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }
}
