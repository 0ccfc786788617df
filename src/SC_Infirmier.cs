/*
 * Runs a nurse enemy. While SC_Manager reports Play, it heals sick patients and nurses from the
 * manager's SickPeople list, or chases and attacks the player once seen. Each frame calls target
 * choice, healing, sight, attack, sickness state and animation in that order, then steers the
 * NavMeshAgent to Target. WillBeSave on a sick target acts as a claim so two nurses do not pick
 * the same one; it is released when healing ends or the nurse switches to the player. Attacks have
 * two phases: Attack starts the animation and warning bar, and LaunchAttack sets AttackSpawn so
 * the next Attack call fires the syringe.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public class SC_Infirmier : MonoBehaviour
{
    #region Singleton
    #endregion

    #region Variable

    #region Private Variable
    /// <summary>Attack Statistique</summary>
    public GameObject ParticuleSeringue;
    public Transform ParticuleSpawn;

    /// <summary>Navmesh </summary>
    public NavMeshAgent agent;

    /// <summary>Anim</summary>
    private Animator anim;
    private Material mat;
    private AudioSource sounds;
    #endregion

    #region Public Variable
    /// <summary>Live Statistique</summary>    
    public int Life;
    public int LifeStart;
    public int Point;

    public float Speed;

    /// <summary>
    /// Cleared by a healing nurse; while true, this nurse neither picks heal targets, heals nor
    /// starts attacks.
    /// </summary>
    public bool IsSick;
    /// <summary>
    /// Claim flag: set by the nurse that chose this sick one, and skipped by ChoseTarget in other
    /// nurses.
    /// </summary>
    public bool WillBeSave;

    /// <summary>
    /// True only while a heal target is held; chasing the player leaves it false.
    /// </summary>
    public bool HasTarget;
    public GameObject Target;
    /// <summary>
    /// Tag of the heal target; "Patient" selects SC_Patient in Healing, and anything else is
    /// treated as a nurse.
    /// </summary>
    public string TargetType;
    /// <summary>
    /// Progress toward the next life point; each time it passes 1, the target gains one Life.
    /// </summary>
    public float Heal;
    public float HealSpeed;
    public float DetectionPatient;
    /// <summary>Chase Statistique</summary>
    public GameObject Chara;
    public float DistanceDetection;
    /// <summary>
    /// Compared against Vector3.Angle from the facing, so it acts as a half-angle in degrees.
    /// </summary>
    public float AngleDetection;
    /// <summary>Attack Statistique</summary>
    public float AttackRange;
    public float AttackCD;
    /// <summary>
    /// Counts down only while the player is the target.
    /// </summary>
    public float AttackCDTimer;
    public int AttackDamage;
    /// <summary>
    /// True from the attack trigger until the syringe fires; it drives the warning bar fill.
    /// </summary>
    public bool AttackLaunch;

    /// <summary>HUD Statistique</summary>
    public Image HPHUD;
    /// <summary>
    /// Life from the previous frame; a drop triggers the hit animation.
    /// </summary>
    public int previousHp;

    /// <summary>Anim</summary>
    public float AnimTransition;
    public float AnimMoveBlend;
    public float AnimMoveTarget;

    public Image AttackImage;
    /// <summary>
    /// Fill per second of the warning bar, and afterwards the rate at which its alpha rises once
    /// full.
    /// </summary>
    public float AttackImageSpeed;

    /// <summary>
    /// Set by LaunchAttack; the next Attack call fires the syringe and clears it.
    /// </summary>
    public bool AttackSpawn;
    #endregion

    #endregion

    #region Built-in Functions
    void Awake()
    {
        agent = GetComponent<NavMeshAgent>();
        anim = GetComponent<Animator>();
        // Reading .material gives this renderer its own material instance, so _SicknessIntensity
        // changes only this nurse.
        mat = GetComponentInChildren<SkinnedMeshRenderer>().material;
        sounds = GetComponent<AudioSource>();
    }

    void Start()
    {
        Life = LifeStart;
        // Saves the agent's configured speed so it can be restored after an attack stops the
        // agent.
        Speed = agent.speed;
        Chara = GameObject.Find("Chara");
        // Registers a life bar that SC_EnemyLife draws above this nurse.
        SC_EnemyLife.Current.AddToEnemy(this.gameObject, HPHUD);
    }

    void Update()
    {
        if (SC_Manager.Current.GStat == SC_Manager.GameState.Play)
        {
            ChoseTarget();
            Healing();
            ChaseChara();
            Attack();
            Live();
            Anim();
            if (Target != null)
            {
                // The destination follows the target every frame, whether it is a heal target or
                // the player.
                agent.SetDestination(Target.transform.position);
            }
        }

        // Once the round is lost or won, the life bar is removed.
        if(SC_Manager.Current.GStat == SC_Manager.GameState.Lose || SC_Manager.Current.GStat == SC_Manager.GameState.Win)
        {
            SC_EnemyLife.Current.RemoveFromEnemy(this.gameObject);
        }
    }
    #endregion

    #region Custom Functions
    private void Live()
    {
        // Here Life counts down on damage, the opposite of the player's Live.
        if (previousHp > Life)
        {
            anim.SetTrigger("Hit_Trigger");
        }
        previousHp = Life;

        if (IsSick)
        {
            // Runs until the animator reaches IdleInfected, cancelling any attack in progress and
            // setting the shader sickness value.
            if (!anim.GetCurrentAnimatorStateInfo(0).IsName("IdleInfected"))
            {
                anim.SetTrigger("Infected_Trigger");
                AttackImage.fillAmount = 0f;
                Color TargetColor = AttackImage.color;
                TargetColor.a = 0.1f;
                AttackImage.color = TargetColor;
                AttackLaunch = false;
                AttackSpawn = false;
                mat.SetFloat("_SicknessIntensity", 1);
            }
        }
        if (!IsSick)
        {
            if (anim.GetCurrentAnimatorStateInfo(0).IsName("IdleInfected"))
            {
                anim.SetTrigger("Move_Trigger");
                mat.SetFloat("_SicknessIntensity", 0);
            }
        }
    }

    private void ChoseTarget()
    {
        // A sick nurse, or one chasing the player, does not look for sick people to heal.
        if (!HasTarget && (Target != Chara) && !IsSick)
        {
            // The radius shrinks to each closer candidate, so the nearest unclaimed sick one wins;
            // e.g. with DetectionPatient 10 and candidates at 8 and 5, the one at 5 is chosen.
            float TargetDistanceDetection = DetectionPatient;
            if (SC_Manager.Current.SickPeople.Count > 0)
            {
                foreach (GameObject ST in SC_Manager.Current.SickPeople)
                {
                    if (ST.GetComponent<SC_Infirmier>() != null && ST.GetComponent<SC_Infirmier>().WillBeSave)
                    {
                        continue;
                    }
                    if (ST.GetComponent<SC_Patient>() != null && ST.GetComponent<SC_Patient>().WillBeSave)
                    {
                        continue;
                    }
                    float Distance = Vector3.Distance(transform.position, ST.transform.position);
                    if (Distance < TargetDistanceDetection)
                    {
                        TargetDistanceDetection = Distance;
                        Target = ST;
                        TargetType = ST.tag;
                        HasTarget = true;
                    }
                }
                // The claim is set after the loop, so only the nearest candidate is marked.
                if (HasTarget && TargetType == "Patient")
                {
                    Target.GetComponent<SC_Patient>().WillBeSave = true;
                }
                else if (HasTarget && TargetType == "Infirmier")
                {
                    Target.GetComponent<SC_Infirmier>().WillBeSave = true;
                }
            }
        }
    }
    private void Healing()
    {
        if (Target != null && (Target != Chara))
        {
            if (!IsSick)
            {
                float Distance = Vector3.Distance(transform.position, Target.transform.position);
                // The healing range is 1.5 times the stopping distance; e.g. a stopping distance
                // of 2 gives 3 units.
                if (Distance < agent.stoppingDistance + (agent.stoppingDistance / 2))
                {
                    Heal += Time.deltaTime * HealSpeed;
                    // At a HealSpeed of 2, a life point is added about every half second.
                    if (Heal > 1f)
                    {
                        Heal = 0f;
                        if(TargetType == "Patient")
                        {
                            SC_Patient TargetSC = Target.GetComponent<SC_Patient>();
                            TargetSC.Life++;
                            // When full, the patient is cured: its speed is restored, its claim
                            // released, its points taken off the score and it leaves the sick
                            // list. This nurse then looks for a new target.
                            if (TargetSC.Life >= TargetSC.LifeStart)
                            {
                                TargetSC.Life = TargetSC.LifeStart;
                                TargetSC.IsSick = false;
                                TargetSC.agent.speed = TargetSC.Speed;
                                TargetSC.WillBeSave = false;
                                SC_Manager.Current.Score -= TargetSC.Points;
                                SC_Manager.Current.SickPeople.Remove(Target);
                                HasTarget = false;
                                Target = null;
                            }
                        }
                        else
                        {
                            SC_Infirmier TargetSC = Target.GetComponent<SC_Infirmier>();
                            TargetSC.Life++;
                            if (TargetSC.Life >= TargetSC.LifeStart)
                            {
                                TargetSC.Life = TargetSC.LifeStart;
                                TargetSC.IsSick = false;
                                TargetSC.agent.speed = TargetSC.Speed;
                                TargetSC.WillBeSave = false;
                                SC_Manager.Current.Score -= TargetSC.Point;
                                SC_Manager.Current.SickPeople.Remove(Target);
                                HasTarget = false;
                                Target = null;
                            }
                        }
                    }
                }
            }
        }
    }
    private void ChaseChara()
    {
        Vector3 HeadTargetDirection = Chara.transform.position - transform.position;
        float Distance = HeadTargetDirection.magnitude;
        // The angle in degrees between the nurse's facing and the direction to the player.
        float AngleDirection = Vector3.Angle(transform.forward, HeadTargetDirection);

        // Sight is a distance and angle check only. Once Target is Chara, no method in this class
        // assigns another target.
        if (Distance < DistanceDetection && AngleDirection < AngleDetection)
        {
            // The dropped heal target stays on the sick list and its claim is released, so other
            // nurses can pick it.
            if(Target != Chara)
            {
                if (Target != null && TargetType == "Patient")
                {
                    Target.GetComponent<SC_Patient>().WillBeSave = false;
                }
                else if (Target != null)
                {
                    Target.GetComponent<SC_Infirmier>().WillBeSave = false;
                }
                HasTarget = false;
                Target = Chara;
            }
        }
    }
    private void Attack()
    {
        if (Target == Chara)
        {
            AttackCDTimer -= Time.deltaTime;
            float Dist = Vector3.Distance(Chara.transform.position, transform.position);
            if (Dist < AttackRange)
            {
                // An attack starts only in range, off cooldown, outside the Attack state and while
                // not sick; the agent is stopped until the syringe fires.
                if (AttackCDTimer < 0 && (!anim.GetCurrentAnimatorStateInfo(0).IsName("Attack")) && !IsSick)
                {
                    agent.speed = 0;
                    AttackCDTimer = AttackCD;
                    AttackLaunch = true;
                    anim.SetTrigger("Attack_Trigger");
                }
            }

            if (AttackLaunch && !IsSick)
            {
                // The warning bar grows during the wind-up; once full, its alpha starts rising.
                float AttackFill = AttackImage.fillAmount;
                AttackFill += Time.deltaTime * AttackImageSpeed;
                AttackImage.fillAmount = AttackFill;

                if (AttackFill >= 1f)
                {
                    Color ColorTarget = AttackImage.color;
                    ColorTarget.a += Time.deltaTime * AttackImageSpeed;
                    AttackImage.color = ColorTarget;
                }
            }

            if (AttackSpawn && !IsSick)
            {
                // The syringe effect spawns turned 180 degrees about Y and is parented to the
                // nurse.
                Vector3 RotTarget = transform.rotation.eulerAngles;
                RotTarget.y += 180;
                Instantiate(ParticuleSeringue, ParticuleSpawn.position, Quaternion.Euler(RotTarget), this.transform);
                Ray R = new Ray(transform.position, transform.forward);
                RaycastHit hit = new RaycastHit();
                // A straight ray along the facing, against a layer mask; any hit deals
                // AttackDamage to the player through the manager.
                if (Physics.Raycast(R, out hit, AttackRange, 512))
                {
                    SC_Manager.Current.AddDamageToChara(AttackDamage);
                }
                // Resets the bar to empty at 0.1 alpha and restores the agent speed saved in
                // Start.
                AttackImage.fillAmount = 0f;
                Color ColorTarget = AttackImage.color;
                ColorTarget.a = 0.1f;
                AttackImage.color = ColorTarget;
                AttackLaunch = false;
                AttackSpawn = false;
                agent.speed = Speed;
            }
        }
    }
    private void Anim()
    {
        // Walks only when the agent may move and the target is beyond 1.5 times the stopping
        // distance, the same threshold used for healing.
        if (agent.speed > 0 && Target != null && Vector3.Distance(Target.transform.position, transform.position) > agent.stoppingDistance + (agent.stoppingDistance / 2))
        {
            AnimMoveTarget = 1f;
        }
        else
        {
            AnimMoveTarget = 0f;
        }
        // Same ease-and-snap blending as the player, snapping within 0.025 of the target.
        AnimMoveBlend = Mathf.Lerp(AnimMoveBlend, AnimMoveTarget, Time.deltaTime / AnimTransition);
        if (AnimMoveTarget == 1 && AnimMoveBlend > 0.975f)
        {
            AnimMoveBlend = 1f;
        }
        else if (AnimMoveTarget == 0 && AnimMoveBlend < 0.025f)
        {
            AnimMoveBlend = 0f;
        }
        anim.SetFloat("Blend", AnimMoveBlend);
    }
    private void LaunchAttack()
    {
        AttackSpawn = true;
    }
    private void Playsounds()
    {
        sounds.Play();
    }
    #endregion
}
