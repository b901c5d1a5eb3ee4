/*
 * A Unity component holding a target point, a view transform and move state; its three methods
 * have empty bodies, so it has no effect.
 */
using UnityEngine;

public class PlayerSpotLight : MonoBehaviour
{
    private Vector2 target;

    public Transform playView;

    private float movePerDistance;

    private bool isMove = false;

    public void moveTo(int seatNumber)
    {
    }

    private void Start()
    {
    }

    private void Update()
    {
    }
}
