/*
 * Lets animation events call up to six callbacks by slot: an event invoking Method1 runs the first
 * action given to Init, Method2 the second, and so on. Slots beyond the list do nothing. Init
 * copies the actions and records their method names in _methods for inspector display.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AnimationEventRef : MonoBehaviour
{
    [Header("Names of referred methods")]
    public string[] _methods;
    
    List<Action> MethodsToCall;

    public void Init(Action[] methods)
    {
   
        MethodsToCall = new List<Action>();
        MethodsToCall.AddRange(methods);

        _methods = new string[methods.Length];

        for (int i = 0; i < methods.Length; i++)
        {
            _methods[i] = methods[i].Method.Name;
        }
    }

    public void Method1()
    {
        // Init must run before any event fires, since MethodsToCall stays unset until then.
        if (MethodsToCall.Count >= 1)
        {
            MethodsToCall[0].Invoke();
        }
    }

    public void Method2()
    {
        if (MethodsToCall.Count >= 2)
        {
            MethodsToCall[1].Invoke();
        }
    }

    public void Method3()
    {
        if (MethodsToCall.Count >= 3)
        {
            MethodsToCall[2].Invoke();
        }
    }

    public void Method4()
    {
        if (MethodsToCall.Count >= 4)
        {
            MethodsToCall[3].Invoke();
        }
    }

    public void Method5()
    {
        if (MethodsToCall.Count >= 5)
        {
            MethodsToCall[4].Invoke();
        }
    }

    public void Method6()
    {
        if (MethodsToCall.Count >= 6)
        {
            MethodsToCall[5].Invoke();
        }
    }
}
