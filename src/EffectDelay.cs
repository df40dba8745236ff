/*
 * Plain data holder for a delay, a time, a callback and a rotation.
 */
using UnityEngine;
using System;

public class EffectDelay
{
    public float m_delayTime;
    public float m_time;
    public Action m_action;
    public Vector3 rotation;
}
