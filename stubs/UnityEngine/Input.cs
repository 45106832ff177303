// Stand-in for the Unity engine: Input (touches, keys, GPS, compass, gyro) fed by the host one frame at a time.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended }
    public enum KeyCode { Escape }
    public enum LocationServiceStatus { Stopped, Initializing, Running, Failed }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
        public int tapCount;
        public float deltaTime;
    }

    public struct LocationInfo
    {
        public float latitude, longitude, altitude, horizontalAccuracy, verticalAccuracy;
        public double timestamp;
    }

    public class LocationService
    {
        bool started, hasFix;
        LocationInfo data;
        /// <summary>
        /// This is a writable field here, and Start and BeginFrame read it to choose Failed. In
        /// Unity, isEnabledByUser is a read-only property that reports the device setting.
        /// </summary>
        public bool isEnabledByUser = true;
        public LocationServiceStatus status { get; private set; } = LocationServiceStatus.Stopped;
        public LocationInfo lastData => data;
        public void Start() => Start(10, 10);
        public void Start(float desiredAccuracyInMeters) => Start(desiredAccuracyInMeters, 10);
        public void Start(float desiredAccuracyInMeters, float updateDistanceInMeters)
        {
            started = true;
            status = isEnabledByUser ? LocationServiceStatus.Initializing : LocationServiceStatus.Failed;
        }
        public void Stop() { started = false; status = LocationServiceStatus.Stopped; }
        /// <summary>A GPS fix from the host (not part of the engine's API).</summary>
        public void SetFix(float latitude, float longitude, float altitude = 0, float accuracy = 5)
        {
            data = new LocationInfo { latitude = latitude, longitude = longitude, altitude = altitude, horizontalAccuracy = accuracy, verticalAccuracy = accuracy, timestamp = Time.unscaledTime };
            hasFix = true;
        }
        internal void BeginFrame()
        {
            if (started && status == LocationServiceStatus.Initializing && hasFix && isEnabledByUser) status = LocationServiceStatus.Running;
            if (started && !isEnabledByUser) status = LocationServiceStatus.Failed;
        }
    }

    /// <summary>The headings the host feeds read zero until the code enables the compass, as on a device.</summary>
    public class Compass
    {
        float magnetic, heading;
        public bool enabled;
        public float magneticHeading { get => enabled ? magnetic : 0; set => magnetic = value; }
        public float trueHeading { get => enabled ? heading : 0; set => heading = value; }
    }

    public class Gyroscope
    {
        public bool enabled;
        /// <summary>
        /// This is a writable field that starts at identity, unlike Unity, where attitude is a
        /// read-only property that reports the device's rotation.
        /// </summary>
        public Quaternion attitude = Quaternion.identity;
    }

    public static class Input
    {
        static readonly Queue<Touch[]> touchFrames = new Queue<Touch[]>();
        static readonly HashSet<KeyCode> keysQueued = new HashSet<KeyCode>();
        static Touch[] touchesNow = new Touch[0];
        static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static LocationService location { get; private set; } = new LocationService();
        public static Compass compass { get; private set; } = new Compass();
        public static Gyroscope gyro { get; private set; } = new Gyroscope();

        public static int touchCount => touchesNow.Length;
        public static Touch[] touches => touchesNow.ToArray();
        public static Touch GetTouch(int index) => touchesNow[index];
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

        /// <summary>Queues the touches of one frame (host side, not part of the engine's API).</summary>
        public static void QueueTouches(params Touch[] frame) => touchFrames.Enqueue(frame);
        /// <summary>Queues a key press for the next frame (host side).</summary>
        public static void PressKey(KeyCode key) => keysQueued.Add(key);

        internal static void BeginFrame()
        {
            touchesNow = touchFrames.Count > 0 ? touchFrames.Dequeue() : new Touch[0];
            keysDown = new HashSet<KeyCode>(keysQueued);
            keysQueued.Clear();
            location.BeginFrame();
        }
        internal static void Reset()
        {
            touchFrames.Clear(); keysQueued.Clear(); touchesNow = new Touch[0]; keysDown.Clear();
            location = new LocationService(); compass = new Compass(); gyro = new Gyroscope();
        }
    }
}
