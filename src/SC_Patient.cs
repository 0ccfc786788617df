/*
 * A patient that loops through the IATarget waypoints with a NavMeshAgent. It plays hit and
 * infection animations when Life and IsSick change, and blends a move parameter from the agent's
 * speed. SC_Manager.AddDamageToPatient changes Life and IsSick, and this script only reacts to
 * those changes. On Start it registers its HP image with SC_EnemyLife, and once the round is lost
 * or won it removes itself every frame. Hit, infection, patrol and animation updates only run in
 * Play.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.AI;

public class SC_Patient : MonoBehaviour
{
    public int Life;
    public int LifeStart;
    public int Points;
    public bool IsSick;
    public bool WillBeSave;

    public float Speed;
    public Transform[] IATarget;
    public int IATargetIndex;
    public Image HPHUD;

    public float AnimTransition;
    public float AnimMoveBlend;
    public float AnimMoveTarget;

    //Components
    public NavMeshAgent agent;
    public Animator anim;
    private Material mat;

    private int previousHp;

    private void Awake()
    {
        agent = GetComponent<NavMeshAgent>();
        anim = GetComponent<Animator>();
        // Renderer.material gives this patient its own material instance, so the sickness value
        // only tints this patient.
        mat = GetComponentInChildren<SkinnedMeshRenderer>().material;
    }

    private void Start()
    {
        Life = LifeStart;
        previousHp = Life;
        Speed = agent.speed;

        if (IATarget.Length>0)
        {
            // IATargetIndex is the first waypoint and must be within IATarget.
            agent.SetDestination(IATarget[IATargetIndex].position);
        }

        SC_EnemyLife.Current.AddToEnemy(gameObject, HPHUD);

    }

    private void Update()
    {
        if (SC_Manager.Current.GStat == SC_Manager.GameState.Play)
        {
            Live();
            Move();
            Anim();
        }

        if(SC_Manager.Current.GStat == SC_Manager.GameState.Lose || SC_Manager.Current.GStat == SC_Manager.GameState.Win)
        {
            SC_EnemyLife.Current.RemoveFromEnemy(gameObject);
        }
    }

    private void Live()
    {
        // The hit trigger fires on any frame where Life dropped, and previousHp is then updated so
        // each drop fires only once.
        if(previousHp > Life)
        {
            anim.SetTrigger("Hit_Trigger");
            
        }

        previousHp = Life;

        if(IsSick)
        {
            // The state-name check stops the trigger from firing again once the animator has
            // reached IdleInfected.
            if (anim.GetCurrentAnimatorStateInfo(0).IsName("IdleInfected") == false)
            {
                anim.SetTrigger("Infected_Trigger");
                mat.SetFloat("_SicknessIntensity", 1.0f);
            }
        }

        if(IsSick == false)
        {
            // This reverses the infection when IsSick is cleared while the animator is still in
            // IdleInfected.
            if(anim.GetCurrentAnimatorStateInfo(0).IsName("IdleInfected") == true)
            {
                anim.SetTrigger("Move_Trigger");
                mat.SetFloat("_SicknessIntensity", 0.0f);
            }
        }
    }

    private void Move()
    {
        if (IATarget.Length > 0)
        {
            float distance = Vector3.Distance(IATarget[IATargetIndex].position, transform.position);

            // The patient advances at 1.5 times the stopping distance, so with stoppingDistance
            // 0.5 it moves on within 0.75. The modulo then wraps from the last waypoint back to 0.
            if (distance < agent.stoppingDistance + (agent.stoppingDistance / 2))
            {
                IATargetIndex++;
                IATargetIndex %= IATarget.Length;
                agent.SetDestination(IATarget[IATargetIndex].position);
            }
        }
    }

    private void Anim()
    {
        // Making a patient sick sets agent speed to 0, which lowers the blend target to 0.
        if (agent.speed > 0)
        {
            AnimMoveTarget = 1.0f;
        }
        else
        {
            AnimMoveTarget = 0.0f;
        }

        // Each frame the blend covers deltaTime/AnimTransition of the remaining gap. For example,
        // 0.02/0.25 closes 8% of it. The snaps below end this approach, which would otherwise
        // never quite reach its target.
        AnimMoveBlend = Mathf.Lerp(AnimMoveBlend, AnimMoveTarget, Time.deltaTime / AnimTransition);

        if (AnimMoveTarget == 1 && AnimMoveBlend > 0.975f)
        {
            AnimMoveBlend = 1;
        }
        else if (AnimMoveTarget == 0 && AnimMoveBlend < 0.025f)
        {
            AnimMoveBlend = 0;
        }

        anim.SetFloat("Blend", AnimMoveBlend);
    }
}
