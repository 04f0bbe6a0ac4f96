using System;
using UnityEngine;


[System.Serializable]
/// <summary>
/// generates a time string from floats
/// </summary>
public struct CountdownTime
{
    public int days;
    public int hours;
    public int minutes;
    public int secs;

    /// <summary>
    /// returns the time in ticks
    /// </summary>
    public long Ticks
    {
        get
        {
            // Days, hours, minutes and seconds are folded into seconds and then into ticks; for
            // example 1 h 2 min gives 3720 seconds, or 37,200,000,000 ticks.
            long ticks = (long)days;
            ticks *= 24;
            ticks += (long)hours;
            ticks *= 60;
            ticks += (long)minutes;
            ticks *= 60;
            ticks += (long)secs;
            ticks *= TimeSpan.TicksPerSecond;
            return ticks;
        }
    }

    private CountdownTime(int day, int hour, int min, int sec)
    {
        days = day;
        hours = hour;
        minutes = min;
        secs = sec;

    }

    /// <summary>
    /// sets the timer from seconds
    /// </summary>
    /// <param name="time"></param>
    public void setTimerFromSecs(float time)
    {
        // The value is split from days downwards, each step taking the whole part and scaling the
        // rest; for example 90061 s gives 1 day, 1 h, 1 min, 1 s.
        time = time / (3600 * 24);
        days = Mathf.FloorToInt(time);
        time = (time - days) * 24;
        hours = Mathf.FloorToInt(time);
        time = (time - hours) * 60;
        minutes = Mathf.FloorToInt(time);
        time = (time - minutes) * 60;
        // Seconds round up, so a float remainder just above a whole second shows as the next
        // second, and a tiny remainder can show 1 instead of 0.
        secs = Mathf.CeilToInt(time);

    }


   
    

}
