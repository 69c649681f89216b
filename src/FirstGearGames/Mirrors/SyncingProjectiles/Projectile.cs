/*
 * Moves a projectile upward at a fixed rate and adds extra movement to cover the distance it
 * missed during network delay. Nothing happens until Initialize sets a non-negative destroy time.
 * The object is destroyed five seconds after Initialize.
 */
using UnityEngine;

namespace FirstGearGames.Mirrors.SyncingProjectiles
{
    public class Projectile : MonoBehaviour
    {

        #region Serialized.

        [Tooltip("How quickly to move.")]
        [SerializeField]
        private float _moveRate = 7f;

        #endregion Serialized.

        #region Private.

        /// <summary>
        /// Distance still to make up. It starts at delay times move rate and shrinks every frame.
        /// </summary>
        private float _catchupDistance;
        /// <summary>
        /// How long to exist before self destructing.
        /// </summary>
        private float _destroyTime = -1f;

        #endregion Private.

        private void Update()
        {
            if (_destroyTime < 0)
                return;

            float distance = _moveRate * Time.deltaTime;
            float catchupMove = 0f;

            if(_catchupDistance > 0)
            {
                // Each frame moves the remaining distance times deltaTime, so the remainder
                // shrinks geometrically. Example: 0.7 left at deltaTime 0.1 moves 0.07 and leaves
                // 0.63.
                float catchupMoveRate = _catchupDistance * Time.deltaTime;
                _catchupDistance -= catchupMoveRate;
                catchupMove = catchupMoveRate;

                // Once the remainder falls below a tenth of this frame's normal move, it is added
                // in full, so the catch-up ends instead of only approaching zero. Example:
                // moveRate 7 and deltaTime 0.02 give a threshold of 0.014.
                if(_catchupDistance < (distance * 0.1f))
                {
                    catchupMove += _catchupDistance;
                    _catchupDistance = 0f;
                }
            }
            
            transform.position += Vector3.up * (distance + catchupMove);

            if(Time.time > _destroyTime)
            {
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Initializes this projectile.
        /// </summary>
        /// <param name="duration">How long ago the projectile was spawned.</param>
        public void Initialize(float duration)
        {
            // Example: a delay of 0.1 seconds at rate 7 leaves 0.7 units to make up.
            _catchupDistance = duration * _moveRate;
            // Lifetime counts from this call, not from when the shot was fired. The value also
            // becomes non-negative, which lets Update start moving the projectile.
            _destroyTime = Time.time + 5f;
        }

    }

}
