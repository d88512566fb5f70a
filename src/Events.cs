/*
 * Serializable UnityEvent subclasses with zero, one or two typed arguments, so fields such as
 * EnemyHealth's events can be wired in the Unity inspector.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable] public class VoidEvent : UnityEvent { }
[System.Serializable] public class BoolEvent : UnityEvent<bool> { }
[System.Serializable] public class FloatEvent : UnityEvent<float> { }
[System.Serializable] public class IntEvent : UnityEvent<int> { }
[System.Serializable] public class TransformEvent : UnityEvent<Transform> {}
[System.Serializable] public class TransformTransformEvent : UnityEvent<Transform, Transform> {}
