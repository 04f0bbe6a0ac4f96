/*
 * Controls one collectible kid, which is free, carried by the bus, or dropped. While free, it
 * keeps itself upright and shows its particle effect; PickUp parents it to a carrier transform
 * with physics off, and FreeKid throws it off with random force and removes it three seconds
 * later. Its original scale is recorded in Awake so FreeKid can restore it after the carried
 * scale.
 */
using UnityEngine;

public class Kid : MonoBehaviour {

    public float busScale;

    public GameObject particleEffect;

    KidState state;
    Rigidbody rb;
    CapsuleCollider bc;
    float oScale;
    int defaultlessLayer;

    bool droped;
    float dropedTime;
	// Use this for initialization
	void Awake ()
    {
        rb = GetComponent<Rigidbody>();
        bc = GetComponent<CapsuleCollider>();
        rb.useGravity = false;
        state = KidState.Free;

        // Original scale is read from x only and applied uniformly when the kid is freed.
        oScale = transform.localScale.x;
        defaultlessLayer = LayerMask.NameToLayer("Defaultless");

        particleEffect.SetActive(true);

        Vector3 angle = transform.eulerAngles;
        // Random yaw within ±kidsRandomAngle degrees, so kids standing side by side don't all face
        // the same way.
        angle.y += Random.Range(-GameSettings.Instance.kidsRandomAngle, GameSettings.Instance.kidsRandomAngle);
        transform.eulerAngles = angle;

    }
	
	// Update is called once per frame
	void Update ()
    {

        if (state == KidState.Free || state == KidState.DorppedDown)
        {
            Vector3 angle = transform.eulerAngles;

            // Tilt between 90° and 270° means the kid is upside down; it is left as is rather than
            // swung back through the long way.
            if(angle.x>90f && angle.x < 270f)
            {
                //do nothing
            }
            else
            {
                // Eases the tilt toward 0 at a rate of 20 × deltaTime: at deltaTime 0.02 the
                // factor is 0.4, so 30° becomes 18°. LerpAngle clamps the factor at 1, so frames
                // of 0.05 s or longer snap the kid straight.
                angle.x = Mathf.LerpAngle(angle.x, 0f, Time.deltaTime * 20f);
            }

            if (angle.z > 90f && angle.z < 270f)
            {
                //do nothing
            }
            else
            {
                angle.z = Mathf.LerpAngle(angle.z, 0f, Time.deltaTime * 20f);
            }

            transform.eulerAngles = angle ;
        }

        if(state == KidState.DorppedDown)
        {
            dropedTime += Time.deltaTime;
            // A dropped kid is destroyed three seconds after FreeKid.
            if(dropedTime>3f)
            {
                Destroy(gameObject);
            }
        }
	}
    public void PickUp(Transform t)
    {
        state = KidState.PickedUp;
        // Turning off the collider and making the body kinematic lets the kid follow its parent
        // without physics pushing it.
        bc.enabled = false;
        rb.isKinematic = true;
        transform.parent = t;
        transform.position = t.position;
        transform.rotation = t.rotation;
        transform.localScale = Vector3.one * busScale;
        particleEffect.SetActive(false);
    }
    public void FreeKid()
    {
        state = KidState.DorppedDown;
        bc.enabled = true;
        rb.isKinematic = false;
        rb.useGravity = true;
        transform.parent = null;
        rb.AddForce(new Vector3(Random.Range(-50f, 50f), Random.Range(0f, 20f), Random.Range(-50f, 50f)),ForceMode.Impulse);
        rb.AddTorque(new Vector3(Random.Range(-10f,10f), Random.Range(-10f, 10f), Random.Range(-10f, 10f)), ForceMode.Impulse);
        // Untagging and moving to the "Defaultless" layer keep the dropped kid from being counted
        // or picked up again as a tagged kid.
        tag = "Untagged";
        gameObject.layer = defaultlessLayer;
        transform.localScale = Vector3.one * oScale;
    }
}
