/*
 * Loops a boss between an idle clip and an attack clip on a timer. Update advances t and picks a
 * state from it, and ChangeState plays a clip only when the state actually changes.
 */
using System;
using UnityEngine;

public class BossPatrolComp : MonoBehaviour
{
    private enum BossState
    {
        None,
        Idle,
        Attack
    }


    public string animNameIdle;

    public string animNameAttack;
    private Animation animation;
    private float attackTime;

    private float idleTime;

    private float t;

    private BossState state;

    // Start is called before the first frame update
    private void Start()
    {
        animation = gameObject.GetComponent<Animation>();

        // With int arguments Random.Range excludes the upper bound, so idleTime is a whole number
        // from 5 to 9. The attack window lasts exactly one attack clip. For example, with idleTime
        // 7 and a 2-second clip, the boss is Idle while t is below 7, attacks until 9, and then t
        // resets.
        idleTime = UnityEngine.Random.Range(5, 10);
        attackTime = animation.GetClip(animNameAttack).length + idleTime;
    }

    // Update is called once per frame
    private void Update()
    {
        t += Time.deltaTime;
        if (t < idleTime)
        {
            ChangeState(BossState.Idle);
        }
        else if (t >= idleTime && t < attackTime)
        {
            ChangeState(BossState.Attack);
        }
        else if (t >= attackTime)
        {
            // idleTime is drawn only once, in Start, so every cycle after the reset has the same
            // length.
            t = 0;
        }
    }

    private void ChangeState(BossState bossState)
    {
        if (state != bossState)
        {
            state = bossState;
            if (bossState == BossState.Idle)
            {
                Idle();
            }
            else if (bossState == BossState.Attack)
            {
                Attack();
            }
        }
    }

    private void Idle()
    {
        animation.Play(animNameIdle);
    }

    private void Attack()
    {
        animation.Play(animNameAttack);
    }
}
