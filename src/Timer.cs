/*
 * Counts time per frame by Time.deltaTime while running, upwards or, with countdown set,
 * downwards. Counting up stops at maxTime when timeLimit is set; counting down stops at zero.
 * formatTimer renders a value as minutes, seconds and milliseconds.
 */
using UnityEngine;

public class Timer : MonoBehaviour
{
    public bool countdown;

    public bool timeLimit;
    public float maxTime;

    public float timer;

    protected bool running;

    protected string textPrefix;


    // Use this for initialization
    void Start()
    {
        running = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (running)
        {
            if (!countdown)
            {
                timer += Time.deltaTime;

                if (timeLimit)
                {
                    if (timer > maxTime)
                    {
                        // The value is clamped so it never overshoots maxTime by a frame's worth
                        // of time.
                        timer = maxTime;
                        stopTimer();
                    }
                }
            }
            else
            {
                timer -= Time.deltaTime;

                if (timer < 0)
                {
                    timer = 0;
                    stopTimer();
                }
            }
        }
    }

    public bool isRunning()
    {
        return running;
    }

    public bool hasReachedMaxTime()
    {
        if(timer >= maxTime)
        {
            return true;
        }

        return false;
    }

    public float getTime()
    {
        return timer;
    }

    public string getTimeStr()
    {
        return formatTimer(timer);
    }

    public void startTimer()
    {
        running = true;
    }

    public void stopTimer()
    {
        running = false;
    }

    /// <summary>
    /// Like startTimer, this only resumes counting and keeps the current value; resetTimer is what
    /// zeroes it.
    /// </summary>
    public void restartTimer()
    {
        running = true;
    }

    /// <summary>
    /// Only zeroes the value; whether the timer is running is left unchanged.
    /// </summary>
    public void resetTimer()
    {
        timer = 0;
    }

    /// <summary>
    /// For 75.25 seconds: intTime 75 gives 1 minute and 15 seconds, and 75250 % 1000 gives 250
    /// milliseconds, so "01:15:250".
    /// </summary>
    public string formatTimer(float time)
    {
        int intTime = (int)time;
        int minutes = intTime / 60;
        int seconds = intTime % 60;
        int milliseconds = (int)(time * 1000);
        milliseconds = milliseconds % 1000;

        return string.Format("{0:00}:{1:00}:{2:000}", minutes, seconds, milliseconds);
    }
}
