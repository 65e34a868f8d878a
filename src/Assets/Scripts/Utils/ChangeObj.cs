/*
 * Plain data holder for a float change value and two integer counters.
 */
using UnityEngine;
using UniExtensions;

public class ChangeObj
{
    public float changeValue;
    public int monthCounter;
    public int delayCounter;

    public ChangeObj()
    {

    }
}
