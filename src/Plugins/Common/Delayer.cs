/*
 * Calls a method by name on a GameObject after a delay. Each Delay overload spawns a fresh
 * GameObject holding a Delayer and runs the matching Wait coroutine on it, which sleeps and then
 * calls SendMessage with zero or one argument. The helper object is also scheduled for destruction
 * after the same time.
 */
using UnityEngine;
using System.Collections;

public class Delayer : MonoBehaviour {
    IEnumerator Wait(float time, GameObject go,string function) {
        // WaitForSeconds counts scaled time, so a time scale of 0 holds the call back.
        yield return new WaitForSeconds(time);
        // SendMessage with default options requires a receiver and logs an error if no component
        // on go has the method.
        go.SendMessage(function);
    }

    IEnumerator Wait(float time, GameObject go,string function,float mean) {
        yield return new WaitForSeconds(time);
        go.SendMessage(function, mean);
    }

    IEnumerator Wait(float time, GameObject go,string function,string mean) {
        yield return new WaitForSeconds(time);
        go.SendMessage(function, mean);
    }

    IEnumerator Wait(float time, GameObject go, string function, bool mean) {
        yield return new WaitForSeconds(time);
        go.SendMessage(function, mean);
    }

    /// <summary>
    /// The parameter named gameObject hides the component's own gameObject property, so the object
    /// forwarded is the caller's argument.
    /// </summary>
    IEnumerator Wait(float time, GameObject go, string function, GameObject gameObject) {
        yield return new WaitForSeconds(time);
        go.SendMessage(function, gameObject);
    }

    public static void Delay(float time, GameObject go, string function) {
        // The coroutine lives on a new helper object rather than on go, so each delayed call is
        // independent and deactivating go does not stop the wait.
        Delayer delayer = new GameObject().AddComponent<Delayer>();
        delayer.StartCoroutine(delayer.Wait(time, go, function));

        Destroy(delayer.gameObject, time);
    }

    public static void Delay(float time, GameObject go, string function,float mean) {
        Delayer delayer = new GameObject().AddComponent<Delayer>();
        delayer.StartCoroutine(delayer.Wait(time, go, function,mean));

        Destroy(delayer.gameObject, time);
    }

    public static void Delay(float time, GameObject go, string function,string mean) {
        Delayer delayer = new GameObject().AddComponent<Delayer>();
        delayer.StartCoroutine(delayer.Wait(time, go, function,mean));

        Destroy(delayer.gameObject, time);
    }

    public static void Delay(float time, GameObject go, string function, bool mean) {
        Delayer delayer = new GameObject().AddComponent<Delayer>();
        delayer.StartCoroutine(delayer.Wait(time, go, function, mean));

        Destroy(delayer.gameObject, time);
    }

    public static void Delay(float time, GameObject go, string function, GameObject gameObject) {
        Delayer delayer = new GameObject().AddComponent<Delayer>();
        delayer.StartCoroutine(delayer.Wait(time, go, function,gameObject));

        Destroy(delayer.gameObject, time);
    }
}
