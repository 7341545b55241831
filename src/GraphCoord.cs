/*
 * Scrolls a material by feeding it a growing _time value each frame. While running, the speed
 * eases toward _finalSpeed; halting zeroes the speed and wraps _time below π.
 */
using UnityEngine;

public class GraphCoord : MonoBehaviour
{
    public enum State
    {
        Running,
        Halted
    }

    [SerializeField] Material _material;
    [SerializeField] float _finalSpeed, _acc;
    [SerializeField] State _state;
    float _time, _speed;
    void Start()
    {

    }
    void Update()
    {
        _time += _speed * Time.deltaTime;
        _material.SetFloat("_time", _time);

        if (_state == State.Running)
        {
            _speed = Mathf.Lerp(_speed, _finalSpeed, _acc * Time.deltaTime);
        }
    }
    void ChangeState(State newState)
    {
        if (newState == State.Halted)
        {
            _speed = 0;
            // Drops whole multiples of π from the offset, e.g. 4.0 becomes about 0.86.
            _time %= Mathf.PI;
        }

        _state = newState;
    }
    public void Run()
    {
        ChangeState(State.Running);
    }
    public void Halt()
    {
        ChangeState(State.Halted);
    }
    public void Reset()
    {
        _time = 0;
        _material.SetFloat("_time", _time);
    }
}
