/*
 * Holds named, timed effects with callbacks, plus a list whose RemoveAll drops the effects that
 * match and calls each one's Removed callback with the owner.
 */
using System;
using System.Collections.Generic;

public class Proc<T>
{
    public string Name { get; set; }
    public int Duration { get; set; }
    public float Debuff { get; set; }

    public Action<T> CallBack { get; set; }

    public Action<T> Removed { get; set; }
}

public class ProcList<T> : List<Proc<T>>
{

    public void RemoveAll(Predicate<Proc<T>> match, T owner)
    {      
        for(int i =0; i < Count; i++)
        {
            var proc = this[i];
            if (match(proc))
            {
                Remove(proc);
                // Stepping back keeps the element that shifts into slot i from being skipped.
                i--;
                if(proc.Removed != null)
                {
                    proc.Removed(owner);
                }
            }
        }
    }
}
