/*
 * Drives the camera each frame from static settings: update() takes off the stored shake offset,
 * chases and clamps the bare position, then adds a fresh offset. Target must be set before update
 * runs, because its transform is read on every call.
 */
using UnityEngine;

namespace MelbeFen
{
    /// <summary>
    /// Moves RootSystem.Camera toward Target by ChaseRate of the distance each frame, keeps it
    /// within ScrollMin..ScrollMax on each axis where the stage set them (max above min) and
    /// shakes it for setQuake's frames.
    /// </summary>
    public static class CameraSetting
    {
        public static GameObject    Target;
        public static float         ChaseRate = 1.0f;
        public static Vector2       ScrollMax = Vector2.zero;
        public static Vector2       ScrollMin = Vector2.zero;
        public static float         Zoom = 1.0f;

        private static float        sQuakeAmount = 0.0f;
        private static int          sQuakeFrame = 0;
        private static Vector3      sQuakeOffset = Vector3.zero;

        public static void setQuake(float amount, int frame)
        {
            sQuakeAmount = amount;
            sQuakeFrame = frame;
        }

        public static Vector3 GetPosition()
        {
            return RootSystem.Camera.transform.position;
        }

        public static void update()
        {
            Transform cam = RootSystem.Camera.transform;
            // Taking off last frame's shake first keeps the random offsets from building up in the
            // chased position.
            Vector3 pos = cam.position - sQuakeOffset;

            Vector3 target = Target.transform.position;
            // With ChaseRate 0.5, camera x 0 and target x 100, x goes to 50, then 75; at 1.0 it
            // snaps to the target.
            pos.x += (target.x - pos.x) * ChaseRate;
            pos.y += (target.y - pos.y) * ChaseRate;

            if (ScrollMin.x < ScrollMax.x)
            {
                pos.x = Mathf.Min(Mathf.Max(pos.x, ScrollMin.x), ScrollMax.x);
            }
            if (ScrollMin.y < ScrollMax.y)
            {
                pos.y = Mathf.Min(Mathf.Max(pos.y, ScrollMin.y), ScrollMax.y);
            }

            sQuakeOffset = Vector3.zero;
            if (sQuakeFrame > 0)
            {
                sQuakeFrame--;
                // The shake is added after the clamp, so the camera can pass the bounds by up to
                // amount; once the frames run out the offset stays zero.
                sQuakeOffset = new Vector3(UnityEngine.Random.Range(-sQuakeAmount, sQuakeAmount), UnityEngine.Random.Range(-sQuakeAmount, sQuakeAmount));
            }

            cam.position = pos + sQuakeOffset;
        }
    }
}
