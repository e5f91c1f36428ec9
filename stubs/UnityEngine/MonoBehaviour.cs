// Stand-in for UnityEngine.MonoBehaviour: the game's script base, with coroutines run by the engine's frame loop.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(this, routine);
            Engine.StartCoroutine(coroutine);
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.Stop();
            }
        }
    }
}
