/*
 * On each IK pass, aims the Animator's look-at at a point 2 units from this object toward head's
 * horizontal position, raised 1 unit. The overall, body and head weights are all set to 1. When
 * head is unset, the look-at is left unchanged.
 */
using UnityEngine;
[RequireComponent(typeof(Animator))]
public class LookAt : MonoBehaviour
{
    public Transform head;

    Vector3 lookAtPosition;
    Animator anim;
    Transform parent;

    // Start is called before the first frame update
    void Start()
    {
        anim = GetComponent<Animator>();
        parent = transform.parent;
    }

    public void SetHead(Transform head)
    {
        this.head = head;
    }

    private void OnAnimatorIK()
    {
        if (!head)
        {
            return;
        }

        lookAtPosition = new Vector3(head.position.x, transform.position.y, head.position.z);
        // If head is directly above or below, the direction is a zero vector and the target is
        // just this position raised 1.
        var pos = transform.position + (lookAtPosition - transform.position).normalized * 2f;
        pos = new Vector3(pos.x, pos.y + 1, pos.z);
        anim.SetLookAtWeight(1, 1, 1);
        anim.SetLookAtPosition(pos);
    }
}
