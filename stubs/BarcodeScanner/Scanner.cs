// Stand-in for the barcode scanner asset: IScanner, its camera and Scanner, reading WebCamTexture frames and decoding them with ZXing.Net.
using System;
using UnityEngine;
using ZXing;

namespace BarcodeScanner
{
    public interface IScanner
    {
        event EventHandler OnReady;
        Webcam Camera { get; }
        void Scan(Action<string, string> callback);
        void Stop();
        void Update();
    }

    /// <summary>The device's back camera.</summary>
    public class Webcam
    {
        readonly WebCamTexture texture = new WebCamTexture(WebCamTexture.devices[0].name, 1280, 720);

        public Texture Texture => texture;
        public int Width => texture.width;
        public int Height => texture.height;
        internal bool HasFrame => texture.didUpdateThisFrame;

        public void Play() { texture.Play(); }

        /// <summary>The rotation that shows the frame upright.</summary>
        public Vector3 GetEulerAngles() => new Vector3(0, 0, -texture.videoRotationAngle);

        /// <summary>The frame as RGB bytes, top row first.</summary>
        internal byte[] GetRgb()
        {
            Color32[] pixels = texture.GetPixels32();
            int w = Width, h = Height;
            byte[] rgb = new byte[w * h * 3];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    Color32 c = pixels[(h - 1 - y) * w + x];
                    int i = (y * w + x) * 3;
                    rgb[i] = c.r; rgb[i + 1] = c.g; rgb[i + 2] = c.b;
                }
            return rgb;
        }
    }
}

namespace BarcodeScanner.Scanner
{
    /// <summary>OnReady fires at the first Update with a camera frame; while a scan runs, each
    /// Update decodes the current frame and passes every code read to the callback until Stop.</summary>
    public class Scanner : IScanner
    {
        public event EventHandler OnReady;
        public Webcam Camera { get; } = new Webcam();

        readonly BarcodeReaderGeneric reader = new BarcodeReaderGeneric();
        Action<string, string> callback;
        bool ready;

        public void Scan(Action<string, string> callback) { this.callback = callback; }

        public void Stop() { callback = null; }

        public void Update()
        {
            if (!Camera.HasFrame) return;
            if (!ready)
            {
                ready = true;
                OnReady?.Invoke(this, EventArgs.Empty);
            }
            if (callback == null) return;
            Result result = reader.Decode(new RGBLuminanceSource(Camera.GetRgb(), Camera.Width, Camera.Height, RGBLuminanceSource.BitmapFormat.RGB24));
            if (result != null) callback(result.BarcodeFormat.ToString(), result.Text);
        }
    }
}
