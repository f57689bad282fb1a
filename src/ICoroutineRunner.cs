/*
 * Lets code start a coroutine through an object that can run it.
 */
using System.Collections;

public interface ICoroutineRunner
{
    void StartCoroutine(IEnumerator coroutine);
}
