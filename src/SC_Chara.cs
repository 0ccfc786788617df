/*
 * Drives the player character. While SC_Manager reports Play, Update runs endurance, the held
 * attack, the ultimate and the hit check, and FixedUpdate moves and turns the rigidbody from input
 * axes; animator blends ease in every state. Attacks work in two steps: input methods set animator
 * triggers and flags, then Shoot spawns the particle system and sets AttackParticuleOn or
 * UltimeParticuleOn. The next Attack or Ultime call reads that flag to sphere-cast and deal damage
 * through SC_Manager. Current is set in Start and read by scripts such as the HUD.
 */
using UnityEngine;

public class SC_Chara : MonoBehaviour
{
    #region Singleton
    /// <summary>
    /// Gets my current.
    /// </summary>
    /// <value>My current.</value>
    public static SC_Chara Current
    {
        get
        {
            return current;
        }
    }
    #endregion

    #region Variable

    #region Private Variable
    private Rigidbody body;
    private Animator anim;
    private AudioSource sounds;

    /// <summary>
    /// Live from the previous frame, compared in Life to detect a rise.
    /// </summary>
    private int previousLife;

    /// <summary>
    /// Assigned in Start, so Current is null until this object's Start has run.
    /// </summary>
    private static SC_Chara current;
    #endregion

    #region Public Variable

    #region Chara
    //Life Statistic
    public int Live;
    public int LiveMax;

    //Move Statistic
    public float Speed;

    //Endurance Statistic
    public float Endurance;
    public float EnduranceMax;
    public float EnduranceSpeedUp;
    public float EnduranceSpeedDown;
    /// <summary>
    /// Cleared when Endurance reaches zero and set again only once it refills to EnduranceMax;
    /// while false, attacks and the ultimate cannot start.
    /// </summary>
    public bool EnduranceOn = true;


    //Attack Statistic
    public ParticleSystem AttackSystem;
    public Transform AttackSpawn;
    public float AttackRange;
    public float AttackRadius;
    public int AttackDamage;
    public float AttackCD;
    /// <summary>
    /// Counts down every frame in Attack; a damage tick happens only while it is below zero, after
    /// which it is reset to AttackCD.
    /// </summary>
    public float AttackCDTimer;
    public int AttackAngle;
    /// <summary>
    /// True from the attack press until release or exhaustion; MaybeDestroy only removes the spit
    /// effect while it is false.
    /// </summary>
    public bool AttackOn;
    /// <summary>
    /// Set by Shoot when the attack particles spawn; damage ticks require it, so nothing is hit
    /// before Shoot runs.
    /// </summary>
    public bool AttackParticuleOn;
    public float AttackForce;

    //Ultime Statistic
    public ParticleSystem UltimeSystem;
    public Transform UltimeSpawn;
    public float UltimeRange;
    public int UltimeDamage;
    public float UltimeCD;
    public float UltimeCDTimer;
    public float UltimeCost;
    /// <summary>
    /// Set by Shoot for the ultimate and consumed by the next Ultime call, which does one sphere
    /// cast and clears it.
    /// </summary>
    public bool UltimeParticuleOn;

    //Anim Statistic
    public float AnimTransition;

    public float AnimIdleMoveBlend;
    public float AnimIdleMoveTarget;

    public float AnimXYBlend;
    public float AnimXYTarget;

    public float AnimForwardBlend;
    public float AnimForwardTarget;

    /// <summary>
    /// Tells Shoot to spawn the ultimate instead of the normal attack; set when the ultimate starts
    /// and cleared by Shoot.
    /// </summary>
    public bool IsUltimeParticles;

    public AudioClip[] Sounds;
    public float AttackVolume;
    public int AttackIndex;
    public float UltimeVolume;
    public int UltimeIndex;
    #endregion

    #endregion

    #endregion

    #region Built-in Functions
    private void OnTriggerEnter(Collider other)
    {
        // Touching a trigger on layer 11 ends the round as a win.
        if(other.gameObject.layer == 11)
        {
            SC_Manager.Current.GStat = SC_Manager.GameState.Win;
        }
    }

    /// <summary>
    /// Awake is called when the script instance is being loaded.
    /// </summary>
    void Awake()
    {
        body = GetComponent<Rigidbody>();
        anim = GetComponent<Animator>();
        sounds = GetComponent<AudioSource>();
    }

    /// <summary>
    /// Start is called on the frame when a script is enabled just before
    /// any of the Update methods is called the first time.
    /// </summary>
    void Start()
    {
        current = this;
        Endurance = EnduranceMax;
    }

    /// <summary>
    /// Update is called every frame, if the MonoBehaviour is enabled.
    /// </summary>
    void Update()
    {
        // Gameplay runs only in Play, but Anim runs in every state, so the blends keep easing
        // toward their last targets after the game stops.
        if (SC_Manager.Current.GStat == SC_Manager.GameState.Play)
        {
            EnduranceManagement();
            Attack();
            Ultime();
            Life();
        }
        Anim();
    }

    void FixedUpdate()
    {
        if (SC_Manager.Current.GStat == SC_Manager.GameState.Play)
        {
            Move();
            Rotate();
        }
    }
    #endregion

    #region Custom Functions

    /// <summary>
    /// Makes Chara Movements
    /// </summary>
    public void Move()
    {
        // Horizontal maps to world X and Vertical to world Z, independent of the character's
        // facing.
        Vector3 TargetSpeed = (Input.GetAxis("Horizontal") * Vector3.right + Input.GetAxis("Vertical") * Vector3.forward) * Speed * Time.deltaTime;

        // Only x and z are replaced, so the vertical velocity from gravity is kept.
        Vector3 OldBody = body.velocity;
        OldBody.x = TargetSpeed.x;
        OldBody.z = TargetSpeed.z;
        body.velocity = OldBody;

        if (Mathf.Abs(Input.GetAxis("Horizontal")) > 0.1f || Mathf.Abs(Input.GetAxis("Vertical")) > 0.1f)
        {
            AnimIdleMoveTarget = 1f;
            // Casting the dot product to int truncates toward zero, so only a speed of at least
            // one unit along forward or backward gives -1 or 1. Slower or sideways motion falls
            // into case 0, where the sign along transform.right chooses AnimForwardTarget.
            int Sign = (int)Vector3.Dot(OldBody, transform.forward);
            switch (Mathf.Clamp(Sign, -1, 1))
            {
                case -1:
                    AnimXYTarget = 1f;
                    AnimForwardTarget = 0f;
                    break;
                case 1:
                    AnimXYTarget = 1f;
                    AnimForwardTarget = 1f;
                    break;
                case 0:
                    AnimXYTarget = 0f;
                    if (Vector3.Dot(OldBody, transform.right) > 0f) AnimForwardTarget = 1f;
                    else AnimForwardTarget = 0f;
                    break;
                default:
                    break;
            }
        }
        else
        {
            // Direction targets keep their last values; only the idle/move blend drops.
            AnimIdleMoveTarget = 0f;
        }
    }

    /// <summary>
    /// Rotates the chara
    /// </summary>
    public void Rotate()
    {
        //RIGHT STICK ROTATE
        if (Mathf.Abs(Input.GetAxis("RotateX")) > 0.1f || Mathf.Abs(Input.GetAxis("RotateY")) > 0.1f)
        {
            // As with the move stick, RotateY drives the atan2 x term and RotateX the y term, so
            // forward aims at 0 degrees; the result is snapped onto the yaw with no smoothing.
            Vector2 VecRotate = new Vector2(Input.GetAxisRaw("RotateY"), Input.GetAxisRaw("RotateX")) * Time.deltaTime;
            VecRotate = VecRotate.normalized;
            var angleRotate = Mathf.Rad2Deg * Mathf.Atan2(VecRotate.y, VecRotate.x);
            var eulerDirectRotate = new Vector3(0, angleRotate, 0);
            transform.rotation = Quaternion.Euler(eulerDirectRotate);
        }
        else if (Mathf.Abs(Input.GetAxis("Vertical")) > 0.1f || Mathf.Abs(Input.GetAxis("Horizontal")) > 0.1f)
        {
            Vector2 VecRotate = new Vector2(Input.GetAxisRaw("Vertical"), Input.GetAxisRaw("Horizontal")) * Time.deltaTime;
            // Normalizing cancels the deltaTime scale, so only the stick direction reaches atan2.
            VecRotate = VecRotate.normalized;
            var angleRotate = Mathf.Rad2Deg * Mathf.Atan2(VecRotate.y, VecRotate.x);
            var eulerDirectRotate = new Vector3(0, angleRotate, 0);
            // The move stick turns gradually, covering deltaTime / AnimTransition of the remaining
            // angle each step. It applies only while the right stick is idle.
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(eulerDirectRotate), Time.deltaTime / AnimTransition);
        }

    }

    /// <summary>
    /// Chara Attacks
    /// </summary>
    public void Attack()
    {
        // The cooldown counts down even when not attacking, so the first tick after a pause can
        // happen at once.
        AttackCDTimer -= Time.deltaTime;
        // A press only starts the animation and marks AttackOn; damage waits for Shoot to set
        // AttackParticuleOn.
        if (Input.GetButtonDown("Attack") && EnduranceOn)
        {
            anim.SetTrigger("Attack_Trigger");

            AttackOn = true;
        }
        if (Input.GetButton("Attack") && EnduranceOn && AttackParticuleOn)
        {
            // Holding drains endurance; once it reaches zero, EnduranceManagement clears
            // EnduranceOn and the release branch below ends the attack.
            Endurance -= Time.deltaTime * EnduranceSpeedDown;
            if (AttackCDTimer < 0)
            {
                AttackCDTimer = AttackCD;
                Ray R = new Ray(transform.position, transform.forward);
                RaycastHit hit = new RaycastHit();
                // Only the first collider hit along the facing is examined. Its tag chooses
                // between damage to a patient, damage to a nurse, or a push for a movable object.
                if (Physics.SphereCast(R, AttackRadius, out hit, AttackRange))
                {
                    if (hit.collider.gameObject.tag == "Patient")
                    {
                        SC_Manager.Current.AddDamageToPatient(hit.collider.gameObject.GetComponent<SC_Patient>(), AttackDamage);
                    }
                    else if (hit.collider.gameObject.tag == "Infirmier")
                    {
                        SC_Manager.Current.AddDamageToInfirmier(hit.collider.gameObject.GetComponent<SC_Infirmier>(), AttackDamage);
                    }
                    else if (hit.collider.gameObject.tag == "MoveAble")
                    {
                        Debug.Log("ok");
                        hit.collider.GetComponent<Rigidbody>().AddForce(transform.forward * AttackForce);
                    }
                }
            }
        }
        // Runs on release or on exhaustion; checking AttackOn limits the cleanup to once per
        // attack.
        if (Input.GetButtonUp("Attack") || !EnduranceOn)
        {
            if (AttackOn)
            {
                int SpitIndex = 0;
                // Keeps the index of the last child tagged Spit.
                for (int i = 0; i < transform.childCount; i++)
                {
                    if (transform.GetChild(i).tag == "Spit")
                    {
                        SpitIndex = i;
                    }
                }
                if (SpitIndex != 0)
                {
                    Destroy(transform.GetChild(SpitIndex).gameObject);
                }
                AttackParticuleOn = false;
                AttackOn = false;
                // Pauses the looping attack clip that Shoot started.
                sounds.Pause();
            }
        }
    }

    /// <summary>
    /// Chara ultimate attack
    /// </summary>
    public void Ultime()
    {
        UltimeCDTimer -= Time.deltaTime;
        // The ultimate fires on button release, needs the cooldown elapsed and endurance
        // available, and charges UltimeCost at once. If that leaves Endurance at or below zero
        // after regen, EnduranceManagement treats it as exhaustion.
        if (Input.GetButtonUp("Ultime") && UltimeCDTimer < 0 && EnduranceOn)
        {
            anim.SetTrigger("Attack_Trigger");
            UltimeParticuleOn = false;
            // The ultimate clip plays once and replaces any attack loop on the shared AudioSource.
            sounds.clip = Sounds[UltimeIndex];
            sounds.volume = UltimeVolume;
            sounds.loop = false;
            sounds.Play();
            // Makes the next Shoot spawn the ultimate effect rather than the spit.
            IsUltimeParticles = true;
            UltimeCDTimer = UltimeCD;
            // The HUD fills the cooldown image from 0 to 1 over UltimeCD seconds.
            StartCoroutine(SC_HUD.Current.CD(SC_HUD.Current.CDUltime, UltimeCD));
            Endurance -= UltimeCost;
        }
        if (UltimeParticuleOn)
        {
            Ray R = new Ray(transform.position, transform.forward);
            RaycastHit hit = new RaycastHit();
            // Uses AttackRadius for width and UltimeRange for length, plus a layer mask, so only
            // colliders on the masked layers are hit.
            if (Physics.SphereCast(R, AttackRadius, out hit, UltimeRange, 1024))
            {
                if (hit.collider.gameObject.tag == "Patient")
                {
                    SC_Manager.Current.AddDamageToPatient(hit.collider.gameObject.GetComponent<SC_Patient>(), UltimeDamage);
                }
                else if (hit.collider.gameObject.tag == "Infirmier")
                {
                    SC_Manager.Current.AddDamageToInfirmier(hit.collider.gameObject.GetComponent<SC_Infirmier>(), UltimeDamage);
                }
            }
            UltimeParticuleOn = false;
        }
    }

    /// <summary>
    /// Management of chara endurance
    /// </summary>
    public void EnduranceManagement()
    {
        // Regen runs before Attack's drain each frame, so holding attack loses EnduranceSpeedDown
        // minus EnduranceSpeedUp per second; e.g. 30 and 10 give a net drain of 20.
        Endurance += Time.deltaTime * EnduranceSpeedUp;
        Endurance = Mathf.Min(Endurance, EnduranceMax);
        if (Endurance <= 0)
        {
            EnduranceOn = false;
        }
        // Once exhausted, actions stay blocked until Endurance is full again; e.g. refilling from
        // 0 to an EnduranceMax of 100 at 10 per second takes 10 seconds.
        if (!EnduranceOn && Endurance >= EnduranceMax)
        {
            EnduranceOn = true;
        }
    }

    public void Life()
    {
        // Live counts damage upward, so the hit trigger fires whenever it rises since the previous
        // frame.
        if (previousLife < Live)
        {
            anim.SetTrigger("Hit_Trigger");
        }
        previousLife = Live;
    }

    public void Anim()
    {
        // Each blend moves deltaTime / AnimTransition of the way to its target, then snaps to
        // exactly 1 or 0 within 0.025. With AnimTransition 0.1 at 0.02 s per frame, a fifth of the
        // gap closes each frame.
        AnimIdleMoveBlend = Mathf.Lerp(AnimIdleMoveBlend, AnimIdleMoveTarget, Time.deltaTime / AnimTransition);
        if (AnimIdleMoveTarget == 1 && AnimIdleMoveBlend > 0.975f)
        {
            AnimIdleMoveBlend = 1f;
        }
        else if (AnimIdleMoveTarget == 0 && AnimIdleMoveBlend < 0.025f)
        {
            AnimIdleMoveBlend = 0f;
        }
        anim.SetFloat("BlendIdleMove", AnimIdleMoveBlend);

        AnimXYBlend = Mathf.Lerp(AnimXYBlend, AnimXYTarget, Time.deltaTime / AnimTransition);
        if (AnimXYTarget == 1 && AnimXYBlend > 0.975f)
        {
            AnimXYBlend = 1f;
        }
        else if (AnimXYTarget == 0 && AnimXYBlend < 0.025f)
        {
            AnimXYBlend = 0f;
        }
        anim.SetFloat("BlendXY", AnimXYBlend);

        AnimForwardBlend = Mathf.Lerp(AnimForwardBlend, AnimForwardTarget, Time.deltaTime / AnimTransition);
        if (AnimForwardTarget == 1 && AnimForwardBlend > 0.975f)
        {
            AnimForwardBlend = 1f;
        }
        else if (AnimForwardTarget == 0 && AnimForwardBlend < 0.025f)
        {
            AnimForwardBlend = 0f;
        }
        anim.SetFloat("BlendForward", AnimForwardBlend);
    }

    public void Shoot()
    {
        // The spit is parented to the character and plays a looping clip. The ultimate spawns its
        // own system and clears the flag, so the following Shoot is a normal attack.
        if (!IsUltimeParticles)
        {
            AttackParticuleOn = true;
            Instantiate(AttackSystem, AttackSpawn.position, transform.rotation, transform);
            sounds.clip = Sounds[AttackIndex];
            sounds.volume = AttackVolume;
            sounds.loop = true;
            sounds.Play();
        }
        else
        {
            UltimeParticuleOn = true;
            Instantiate(UltimeSystem, UltimeSpawn.position, transform.rotation, transform);
            IsUltimeParticles = false;
        }
    }

    public void MaybeDestroy()
    {
        // Removes a spit effect present while no attack is in progress, such as one spawned by
        // Shoot after the button was already released.
        if (!AttackOn)
        {
            int SpitIndex = 0;
            for (int i = 0; i < transform.childCount; i++)
            {
                if (transform.GetChild(i).tag == "Spit")
                {
                    SpitIndex = i;
                }
            }
            if (SpitIndex != 0)
            {
                Destroy(transform.GetChild(SpitIndex).gameObject);
                AttackParticuleOn = false;
                sounds.Pause();
            }
        }
    }
    #endregion
}
