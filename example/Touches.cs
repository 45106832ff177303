// The start: touch gestures fed to the engine stand-in's Input, one frame each.
using UnityEngine;

/// <summary>
/// Each gesture queues all of its frames first and then runs exactly that many frames, so the whole
/// gesture is played before the method returns.
/// </summary>
public static class Touches
{
    /// <summary>
    /// Every touch reports a tap count of 1 and the current unscaled frame time as its delta time.
    /// </summary>
    static Touch Finger(int id, Vector2 position, Vector2 delta, TouchPhase phase) => new Touch { fingerId = id, position = position, deltaPosition = delta, phase = phase, tapCount = 1, deltaTime = Time.unscaledDeltaTime };

    public static void Tap(Vector2 position)
    {
        Input.QueueTouches(Finger(0, position, Vector2.zero, TouchPhase.Began));
        Input.QueueTouches(Finger(0, position, Vector2.zero, TouchPhase.Ended));
        EngineHost.RunFrames(2);
    }

    public static void Drag(Vector2 from, Vector2 to, int frames)
    {
        // The move is split into equal steps, so frames must be positive, or the step is not
        // finite. For example, (0,0) to (100,0) over 4 frames gives a step of (25,0), with Moved
        // touches at 25, 50, 75 and 100.
        Vector2 step = (to - from) / frames;
        Input.QueueTouches(Finger(0, from, Vector2.zero, TouchPhase.Began));
        for (int i = 1; i <= frames; i++) Input.QueueTouches(Finger(0, from + step * i, step, TouchPhase.Moved));
        Input.QueueTouches(Finger(0, to, Vector2.zero, TouchPhase.Ended));
        // One Began frame, the Moved frames and one Ended frame add up to frames + 2.
        EngineHost.RunFrames(frames + 2);
    }

    /// <summary>Two fingers moving apart (positive) or together (negative) by delta pixels in all, then lifted.</summary>
    public static void Pinch(float delta, int frames)
    {
        Vector2 centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
        // Each finger moves half of delta, so the gap between them changes by the full delta. For
        // example, delta 100 over 5 frames gives a step of 10, and each finger goes from 200 to
        // 250 pixels off centre, so the gap grows from 400 to 500.
        float step = delta / 2f / frames;
        for (int i = 0; i <= frames; i++)
        {
            float off = 200 + step * i;
            TouchPhase phase = i == 0 ? TouchPhase.Began : TouchPhase.Moved;
            // The fingers move in opposite directions, and the first frame reports no movement.
            Vector2 move = i == 0 ? Vector2.zero : new Vector2(step, 0);
            Input.QueueTouches(Finger(0, centre + new Vector2(off, 0), move, phase), Finger(1, centre - new Vector2(off, 0), -move, phase));
        }
        float end = 200 + step * frames;
        Input.QueueTouches(Finger(0, centre + new Vector2(end, 0), Vector2.zero, TouchPhase.Ended), Finger(1, centre - new Vector2(end, 0), Vector2.zero, TouchPhase.Ended));
        EngineHost.RunFrames(frames + 2);
    }

    /// <summary>Two fingers put down, held a frame, turned round the screen centre by the given degrees and lifted.</summary>
    public static void Twist(float degrees, int frames)
    {
        Vector2 centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
        Vector2 prev0 = centre + new Vector2(200, 0), prev1 = centre - new Vector2(200, 0);
        // The fingers start 400 pixels apart on a horizontal line through the centre.
        Input.QueueTouches(Finger(0, prev0, Vector2.zero, TouchPhase.Began), Finger(1, prev1, Vector2.zero, TouchPhase.Began));
        for (int i = 0; i <= frames; i++)
        {
            // The arm turns by an equal share of the angle each frame. At i = 0 it has not turned,
            // which gives the held Stationary frame. With 90 degrees over 3 frames, the arm goes
            // from (200,0) through 30 and 60 degrees to (0,200).
            Vector2 arm = (Vector2)(Quaternion.Euler(0, 0, degrees * i / frames) * new Vector3(200, 0, 0));
            Vector2 p0 = centre + arm, p1 = centre - arm;
            TouchPhase phase = i == 0 ? TouchPhase.Stationary : TouchPhase.Moved;
            Input.QueueTouches(Finger(0, p0, p0 - prev0, phase), Finger(1, p1, p1 - prev1, phase));
            prev0 = p0; prev1 = p1;
        }
        Input.QueueTouches(Finger(0, prev0, Vector2.zero, TouchPhase.Ended), Finger(1, prev1, Vector2.zero, TouchPhase.Ended));
        // One Began frame, frames + 1 loop frames and one Ended frame add up to frames + 3.
        EngineHost.RunFrames(frames + 3);
    }
}
