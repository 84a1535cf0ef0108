using UnityEngine;

namespace UnityStandardAssets.Utility
{
    public class FollowTarget : MonoBehaviour
    {
        // The target we are following
        public Transform target;
        // The offset from the target
        public Vector3 offset = new Vector3(0f, 7.5f, 0f);


        /// <summary>
        /// LateUpdate runs after every Update, so the target has already moved this frame. target
        /// must be assigned, or this throws every frame.
        /// </summary>
        private void LateUpdate()
        {
            // Set the position to the target's position with the offset
            transform.position = target.position + offset;
        }

    }
}
