/*
 * Ball component: Awake caches its Rigidbody, AudioSource and trail, found even while the trail is
 * hidden, and adds itself to the GameManager's Balls; Touch and Shoot first ask for network
 * ownership when another client owns it.
 */
using Photon.Pun;
using UnityEngine;

public class Ball : MonoBehaviourPun
{
    [HideInInspector]
    public Rigidbody Rigidbody;
    [HideInInspector]
    public PowerUpPlayerLogic GrabbedBy;
    protected AudioSource AudioSource;
    protected TrailRenderer Trail;

    /// <summary>
    /// Both links must agree, so a stale GrabbedBy reads as not grabbed.
    /// </summary>
    public bool Grabbed => GrabbedBy != null && GrabbedBy.GravBall == this;

    private void Awake()
    {
        Rigidbody = GetComponent<Rigidbody>();
        AudioSource = GetComponent<AudioSource>();
        Trail = GetComponentInChildren<TrailRenderer>(true);
        FindObjectOfType<GameManager>().Balls.Add(this);
    }

    /// <summary>
    /// This client takes control of the ball.
    /// </summary>
    public void Touch()
    {
        if (!photonView.IsMine)
        {
            photonView.RequestOwnership();
        }
    }

    public void Shoot(Vector3 velocity)
    {
        Touch();
        Rigidbody.velocity = velocity;
    }

    public void MakeSound()
    {
        AudioSource.Play();
    }

    public void ShowTrail()
    {
        Trail.gameObject.SetActive(true);
    }
}
