/*
 * Drives a character's Animator and turns a separate rotation node toward a target yaw. PlayUAnim
 * plays by name with layer -1 and PlayDAnim on layer 1. Each remembers the last name it played and
 * skips repeats. While SetRoleInfo has given an enemy, Update turns the node toward that enemy
 * every frame. Otherwise Move turns the node toward the stick direction. In both cases Move picks
 * a lower-layer run clip from the angle between the stick and the facing.
 */
using System;
using UnityEngine;

public class FightAnimator : MonoBehaviour
{
    private Animator m_Anim;

    private string m_UAnim = "";

    private string m_DAnim = "";

    private Transform m_RotateRoleNode;

    private Transform m_LockGameEnemy;

    float m_OfferAngleY;

    public void Awake()
    {
        m_Anim = GetComponent<Animator>();
        m_OfferAngleY = -17.9f;
        m_OfferAngleY = 0f;

        // Both remembered names start as "", so idle plays on both layers here.
        PlayAnim("idle", "idle");
    }

    public void Start()
    {
    }

    public void Update()
    {
        if (m_LockGameEnemy != null)
        {
            var v = m_LockGameEnemy.transform.position - m_RotateRoleNode.position;
            
            var angleY = SignedAngleBetween(v, Vector3.forward);
            CalcAngles(angleY);
        }
    }

    public void SetRoleInfo(Transform trans, Transform enemy)
    {
        m_RotateRoleNode = trans;
        m_LockGameEnemy = enemy;
    }

    private void CalcAngles(float angleY)
    {
        Vector3 curAngles = m_RotateRoleNode.localEulerAngles;
        // The difference is wrapped into -180..180 so the turn goes the short way. For example, a
        // target of 350 with a current yaw of 10 gives 340, which becomes -20.
        var diffAngle = angleY - curAngles.y;

        // 瞄准修正
        if(m_LockGameEnemy!= null)
        {
            diffAngle -= m_OfferAngleY;
        }

        if (diffAngle > 180)
        {
            diffAngle -= 360;
        }
        else if (diffAngle < -180)
        {
            diffAngle += 360;
        }

        // Each frame covers deltaTime*10 of the remaining difference, about 1/6 of it at 60 fps,
        // so the turn eases in. x and z are reset to 0.
        angleY = curAngles.y + diffAngle * Time.deltaTime * 10;
        m_RotateRoleNode.localEulerAngles = new Vector3(0, angleY, 0);
    }

    public void PlayUAnim(string anim)
    {
        if (anim != null && !m_UAnim.Equals(anim))
        {
            m_UAnim = anim;
            m_Anim.Play(anim, -1);
        }
    }

    public void PlayAnim(string uAnim = null, string dAnim = null)
    {
        PlayUAnim(uAnim);
        PlayDAnim(dAnim);
    }


    public void PlayDAnim(string anim)
    {
        if (anim != null && !m_DAnim.Equals(anim))
        {
            m_DAnim = anim;
            m_Anim.Play(anim, 1);
        }
    }

    /// <summary>
    /// Restarts from normalized time 0 even when the name is unchanged. It also records the name,
    /// so a later PlayUAnim with the same name is skipped.
    /// </summary>
    public void PlayShoot(string anim)
    {
        m_UAnim = anim;
        m_Anim.Play(anim, -1, 0);
    }


    /// <summary>
    /// Clearing both names lets the next PlayUAnim or PlayDAnim replay the same clip.
    /// </summary>
    public void ClearAnimName()
    {
        m_DAnim = "";
        m_UAnim = "";
    }

    public void CalcCurAnim(float sx, float sy)
    {
        if (m_RotateRoleNode == null)
        {
            return;
        }

        // Skips frames where deltaTime is not positive, such as when time is paused.
        if (Time.deltaTime <= 0)
        {
            return;
        }

        if (sx != 0 || sy != 0)
        {
            // 格式转换, 以前是逆时针,现在改成顺时针
            float lookYRot = GI.util.CoverLookAt(sx, 0, sy);
            float curRot = m_RotateRoleNode.eulerAngles.y;
            float ydiff = lookYRot - curRot;
            // ydiff is the stick direction relative to the facing, in 0..360. For example, a look
            // of 30 and a facing of 300 give -270, which becomes 90, so run_right plays. The
            // boundary values 60, 120 and 240 fall to the earlier branch.
            ydiff = ydiff >= 0 ? ydiff : ydiff + 360;

            if (ydiff <= 60 || ydiff >= 300)
            {
                PlayDAnim("run");
            }
            else if (ydiff >= 60 && ydiff <= 120)
            {
                PlayDAnim("run_right");
            }
            else if (ydiff >= 120 && ydiff <= 240)
            {
                PlayDAnim("run_back");
            }
            else
            {
                PlayDAnim("run_left");
            }
        }
        else
        {
            PlayDAnim("idle");
        }
    }

    public void Move(float sx, float sy)
    {
        // UnityEngine.Object overrides Equals, so this test also treats a destroyed object as
        // null.
        if (!gameObject.Equals(null))
        {
            CalcCurAnim(sx, sy);
            MoveImp(sx, sy);
        }
    }

    public void MoveImp(float sx, float sy)
    {
        // With an enemy locked, Update handles the turning and the upper layer is left alone here.
        if (m_LockGameEnemy == null)
        {
            if (sx != 0 || sy != 0)
            {
                float lookY = GI.util.CoverLookAt(sx, 0, sy);
                CalcAngles(lookY);
            }

            PlayUAnim("idle");
        }
    }

    public void Destroy()
    {
    }
    
    /// <summary>
    /// Returns a clockwise yaw in the range 0..360. Right (1,0,0) gives a negative cross y, so the
    /// result is 90. Left gives 360-90=270. Straight ahead has a cross y of 0 and gives 360 rather
    /// than 0.
    /// </summary>
    public float SignedAngleBetween(Vector3 from_, Vector3 to_)
    {
        if (Vector3.Cross(from_, to_).y >= 0)
        {
            return 360 - Vector3.Angle(from_, to_);
        }

        return Vector3.Angle(from_, to_);
    }
    
}
