/*
 * Blends the right hand toward rightHandObj and the head toward lookObj through Animator IK. IK
 * runs only if reportGuy was set at Start.
 */
using UnityEngine;

public class MySniperIK : MonoBehaviour
{
    private Animator animator;
    public bool ikActive = false;
    public Transform rightHandObj = null;
    public Transform lookObj = null;
    private float IKanim;
    public bool reportGuy;

    void Start()
    {
        animator = GetComponent<Animator>();
        IKanim = 0;
		ikActive = reportGuy;
    }

    void OnAnimatorIK()
    {
        if(ikActive)
        {
            // While lookObj is within 2 units, the weight climbs 0.001 per IK pass, so it needs
            // about 1000 passes to reach full strength; otherwise it falls back. The look weight
            // gets a third of it, at most about 0.33.
            if(Vector3.Distance(lookObj.transform.position,transform.position) < 2.0f) {
                if(IKanim < 1) {
                    IKanim += 0.001f;
                }
            }
            else {
                if(IKanim > 0) {
                    IKanim -= 0.001f;
                }
            }
            // Looking
            animator.SetLookAtWeight(IKanim/3.0f);
            animator.SetLookAtPosition(lookObj.position);

            // Right hand
            animator.SetIKPositionWeight(AvatarIKGoal.RightHand, IKanim);
            animator.SetIKRotationWeight(AvatarIKGoal.RightHand, IKanim);
            animator.SetIKPosition(AvatarIKGoal.RightHand, rightHandObj.position);
            animator.SetIKRotation(AvatarIKGoal.RightHand, rightHandObj.rotation);
        }
    }
}
