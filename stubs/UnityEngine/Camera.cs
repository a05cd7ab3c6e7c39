// Stand-in for UnityEngine.Camera: a perspective camera looking along its transform's +Z over the
// whole screen (origin bottom-left, y up); Camera.main. Own code, no Unity source.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        static readonly List<Camera> cameras = new List<Camera>();
        float fov = 60f;
        float near = 0.3f;
        float far = 1000f;

        static Camera()
        {
            EngineLoop.OnReset(() => cameras.Clear());
        }

        internal Camera()
        {
            cameras.Add(this);
        }

        /// <summary>The first live enabled camera tagged "MainCamera"; failing that, the first live enabled one.</summary>
        public static Camera main
        {
            get
            {
                Camera fallback = null;
                foreach (Camera c in cameras)
                {
                    if (c.destroyed || !c.enabled || c.owner == null || !c.owner.IsLive)
                    {
                        continue;
                    }
                    if (c.owner.tag == "MainCamera")
                    {
                        return c;
                    }
                    fallback = fallback ?? c;
                }
                return fallback;
            }
        }

        /// <summary>Vertical field of view in degrees.</summary>
        public float fieldOfView
        {
            get { return fov; }
            set { fov = value; }
        }

        public float nearClipPlane // set: host hook
        {
            get { return near; }
            set { near = value; }
        }

        public float farClipPlane // host hook
        {
            get { return far; }
            set { far = value; }
        }

        public float aspect
        {
            get { return (float)Screen.width / Screen.height; }
        }

        /// <summary>Half the view's height at one unit in front of the camera.</summary>
        float HalfHeight
        {
            get { return Mathf.Tan(fov * 0.5f * Mathf.Deg2Rad); }
        }

        /// <summary>Pixels from the bottom-left corner; z is the distance along the camera's forward.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = HalfHeight * v.z, w = h * aspect;
            float x = (v.x / w + 1f) * 0.5f * Screen.width;
            float y = (v.y / h + 1f) * 0.5f * Screen.height;
            return new Vector3(x, y, v.z);
        }

        /// <summary>The world point under a screen pixel, position.z units along the camera's forward.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float z = position.z;
            float h = HalfHeight * z, w = h * aspect;
            float x = (position.x / Screen.width * 2f - 1f) * w;
            float y = (position.y / Screen.height * 2f - 1f) * h;
            return transform.position + transform.rotation * new Vector3(x, y, z);
        }

        /// <summary>A ray from the camera through the pixel, starting on the near plane.</summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(pos.x, pos.y, near));
            return new Ray(origin, origin - transform.position);
        }

        internal override void OnRemoved()
        {
            cameras.Remove(this);
        }
    }
}
