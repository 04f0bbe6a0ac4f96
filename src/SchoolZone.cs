using UnityEngine;

public class SchoolZone : MonoBehaviour
{
	/// <summary>
	/// indicates if the bus is about to drop off the kids
	/// </summary>
    bool isBusHere;
	/// <summary>
	/// where to find the kids 
	/// </summary>
    public Transform animAnchor;
	/// <summary>
	/// Bus animation
	/// </summary>
    Animation anim;

    // Use this for initialization
    void Start()
    {
        anim = GetComponent<Animation>();
    }

    // Update is called once per frame
    void Update()
    {
        if (isBusHere)
        {
            // The bus is only grabbed after its z passes the zone's own z, not as soon as it
            // enters the trigger.
            if (BusController.Instance.transform.position.z >= gameObject.transform.position.z)
            {
                GrabBus();
            }
        }
    }
    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player") && BusController.Instance.IsBusAlive)
        {
            isBusHere = true;
            BusController.Instance.inSchoolZone = true;
        }
    }

    void GrabBus()
    {
        // Cleared first so the drift animation and School call run only once per visit.
        isBusHere = false;

        // The drift animation is chosen by the side the bus is on.
        if (BusController.Instance.sideOnLeft)
        {
            anim.Play("schoolDriftLeft");
        }

        else
        {
            anim.Play("schoolDriftRight");
        }
        

        BusController.Instance.School(animAnchor);
    }
   

    /// <summary>
    /// Called from outside this class; it frees the bus and then sets a checkpoint, in that order.
    /// </summary>
    void SetBusFree()
    {
        BusController.Instance.SetBusFree();
        BusController.Instance.Checkpoint();
    }

    /// <summary>
    /// Unloading happens before the score is reset with true, which awards fame for the kids on
    /// board.
    /// </summary>
    void DropKids()
    {
        BusController.Instance.FreeKids();
        ScoreController.Instance.Reset(true);
    }
}
