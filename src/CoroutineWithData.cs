/*
 * Runs an enumerator as a coroutine on the given owner and stores each value it yields. A caller
 * can yield on Coroutine and then read the last value with GetResult.
 */
using System.Collections;
using UnityEngine;

public class CoroutineWithData
{
    public Coroutine Coroutine { get; private set; }
    private object result;
    IEnumerator target;
    public CoroutineWithData(MonoBehaviour owner, IEnumerator target)
    {
        this.target = target;
        this.Coroutine = owner.StartCoroutine(Run());
    }

    private IEnumerator Run()
    {
        while (target.MoveNext())
        {
            result = target.Current;
            yield return result;
        }
    }

    public object GetResult()
    {
        return result;
    }
}
