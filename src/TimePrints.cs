/*
 * Logs text with the local minute, second and millisecond, unpadded, as in 5:7.9.
 */
using UnityEngine;
using System;

public static class TimePrints
{
    public static void PrintTime(this UnityEngine.Object source, string debugText) {
        DateTime time = DateTime.Now;
        Debug.Log(debugText + " || At Time: " + time.Minute + ":" + time.Second + "." + time.Millisecond);
    }
}
