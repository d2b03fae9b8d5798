/*
 * Throws a test exception from Update on the first frame, because the counter starts at 0, and
 * then after every 60 frames that only count down, so once every 61 frames.
 */
using System;
using UnityEngine;

public class CrashlyticsTester : MonoBehaviour
{
    int updatesBeforeException;

    // Use this for initialization
    void Start () 
    {
        updatesBeforeException = 0;	
    }
	
    // Update is called once per frame
    void Update () 
    {
        ThrowExceptionEvery60Updates();
    }

    void ThrowExceptionEvery60Updates()
    {
        if(updatesBeforeException > 0)
        {
            --updatesBeforeException;
            return;
        }

        updatesBeforeException = 60;
        throw new System.Exception("test exception please ignore");
    }
}
