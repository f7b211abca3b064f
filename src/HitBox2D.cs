/*
 * Forwards each of the six 2D collision and trigger callbacks that Unity sends this object to a
 * matching event set in the inspector. Other components can then react to contacts on this
 * collider without their own physics callbacks. Collision callbacks pass the Collision2D, and
 * trigger callbacks pass the other Collider2D.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace SiegeCastles
{
    public class HitBox2D : MonoBehaviour
    {
        [SerializeField] private OnCollisionEvent _onCollisionEnter;
        [SerializeField] private OnCollisionEvent _onCollisionExit;
        [SerializeField] private OnCollisionEvent _onCollisionStay;
        [SerializeField] private OnTriggerEvent _onTriggerEnter;
        [SerializeField] private OnTriggerEvent _onTriggerExit;
        [SerializeField] private OnTriggerEvent _onTriggerStay;

        private void OnCollisionEnter2D(Collision2D collision)
        {
            // Skips the call when the event field holds nothing.
            if (_onCollisionEnter != null)
            {
                _onCollisionEnter.Invoke(collision);
            }
        }

        private void OnCollisionExit2D(Collision2D collision)
        {
            if (_onCollisionExit != null)
            {
                _onCollisionExit.Invoke(collision);
            }
        }

        private void OnCollisionStay2D(Collision2D collision)
        {
            if (_onCollisionStay != null)
            {
                _onCollisionStay.Invoke(collision);
            }
        }

        private void OnTriggerEnter2D(Collider2D collision)
        {
            if (_onTriggerEnter != null)
            {
                _onTriggerEnter.Invoke(collision);
            }
        }

        private void OnTriggerExit2D(Collider2D collision)
        {
            if (_onTriggerExit != null)
            {
                _onTriggerExit.Invoke(collision);
            }
        }

        private void OnTriggerStay2D(Collider2D collision)
        {
            if (_onTriggerStay != null)
            {
                _onTriggerStay.Invoke(collision);
            }
        }

        /// <summary>
        /// These are concrete non-generic subclasses, so Unity can serialize the events and show
        /// them in the inspector.
        /// </summary>
        [Serializable] public class OnCollisionEvent : UnityEvent<Collision2D> { }
        [Serializable] public class OnTriggerEvent : UnityEvent<Collider2D> { }
    }
}
