/*
 * Runs a boss enemy in a battle minigame. A timer-driven state machine in Update moves it through
 * an opening idle, single-arm fireball attacks, short and long rests, a paired-fireball volley and
 * a sideways hide, while a vertical bob runs every frame. The tk2d arm animations call back into
 * OnAnimationEvent, which fires on a "Fire" event at frame 9, and into OnAnimationComplete, which
 * restores the idle arm. Fireball hits on the collider go to ReceiveDamage, which lowers health,
 * plays a hit flash that pauses the state machine, may queue a short sideways move, and reports
 * defeat to the BattleHandler. Horizontal position lives in ZackPosX; iTween ValueTo callbacks
 * write it and Update copies it into the transform.
 */
using UnityEngine;

public class BattleZack : MonoBehaviour, IDeserialized {
    /// <summary>
    /// MassiveAttack and Hide have no case in Update's switch, so while in them the state machine
    /// only moves on through the Invoke chains that end in MassiveAttackFinish or HideFinish.
    /// </summary>
    private enum ZackState : int {
        StartIdle = 0,
        Attack = 1,
        AttackRest = 2,
        AttackLongRest = 3,
        MassiveAttack = 4,
        Hide = 5,
        Beaten = 6
    };

    private const float StartIdleTime = 2.0f;
    private const float AttackTime = 0.75f;
    private const float AttackRestTime = 0.6f;
    private const float AttackLongRestTime = 2.0f;
    /// <summary>
    /// StartAttack increments attackCount before the Attack case checks it, so the sixth attack is
    /// the one whose end leads to a volley, a hide or a long rest.
    /// </summary>
    private const int AttackCountBeforeLongRest = 6;
    private const float ReleaseDamagedTime = 0.15f;
    private const float MassiveAttackPrepareTime = 1.0f;
    private const float MassiveAttackTime = 1.0f;
    /// <summary>
    /// Besides the volley chance, ReceiveDamage also uses this value as the 0.25 s duration of the
    /// defeat cross-fade.
    /// </summary>
    private const float MassiveAttackProbability = 0.25f;
    private const int MassiveAttackTotalCount = 4;
    private const float HideWaitTime = 3.0f;
    private const float HideMoveTime = 1.5f;
    /// <summary>
    /// Hide targets are +15 or -15, and ShortMove clamps to that same range of -15 to 15.
    /// </summary>
    private const float HideMoveLength = 15.0f;
    private const float HideProbability = 0.75f;
    private const float ShortMoveTime = 1.0f;
    private const float ShortMoveDelay = 0.15f;
    private const float ShortMoveLength = 5.0f;
    private const float ShortMoveProbability = 0.5f;
    /// <summary>
    /// Update sets y to basePosY + 2·sin²(angle). The angle grows π/2 per second and sin² repeats
    /// every π, so the enemy bobs between 0 and 2 units above its base once every 2 s.
    /// </summary>
    private const float NuclationAmplitude = 2.0f;
    private const float NuclationAngleSpeed = Mathf.PI / 2.0f;

    private const float Damage = 5.0f;

    /// <summary>
    /// Arms are shown and hidden by switching between these alphas only; every arm sprite stays in
    /// the scene.
    /// </summary>
    private Color colorVisible = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    private Color colorInvisible = new Color(1.0f, 1.0f, 1.0f, 0.0f);

    /// <summary>
    /// Indices 0 and 1 are the idle arms and 2 to 5 are the attack animations. ArmAnimStart and
    /// ArmCount bound the random attack choice and the initial hiding loop.
    /// </summary>
    private const int LeftArm = 0;
    private const int RightArm = 1;
    private const int LeftArmDown = 2;
    private const int LeftArmUp = 3;
    private const int RightArmDown = 4;
    private const int RightArmUp = 5;
    private const int ArmAnimStart = 2;
    private const int ArmCount = 6;

    tk2dSprite body;
    tk2dSprite damaged;
    tk2dSprite beaten;
    tk2dAnimatedSprite[] armSprites = new tk2dAnimatedSprite[6];

    public bool isAlive = true;
    public float health = 100.0f;

    ZackState state;
    BattleHandler parentHandler;
    GameObject FireballTemplate;
    GameObject TodsView;
    ProgressBar healthBar;
    TutorialHandHandler tutorialHandler;

    float stateTime;
    float damagedTime;
    /// <summary>
    /// Starts at 0, which is the x that HideReturn always tweens back to.
    /// </summary>
    float ZackPosX;
    float ZackTargetX;
    int attackCount;
    int massiveAttackCount;
    float nuclationAngle;
    float basePosY;
    /// <summary>
    /// Set in StartAttack to one of 2 to 5. SetArmIdle, LaunchFireball and OnAnimationComplete read
    /// it, so it must still name the animating arm when those run.
    /// </summary>
    int attackArmIndex;

    bool isDamaged = false;
    /// <summary>
    /// Set by ReleaseDamaged and cleared by the iTween oncomplete callback once the damaged sprite
    /// has faded out.
    /// </summary>
    bool isCrossState = false; // управление закрыто

    // Use this for initialization
    void Start () {
        // Captured once here. Update rewrites y from it every frame, so any other change to y is
        // overwritten.
        basePosY = transform.position.y;

        // Each lookup needs the named object in the scene. If GameObject.Find returns null, the
        // chained GetComponent call throws.
        armSprites[LeftArm] = GameObject.Find("Zack/Body/LeftArm").GetComponent<tk2dAnimatedSprite>();
        armSprites[RightArm] = GameObject.Find("Zack/Body/RightArm").GetComponent<tk2dAnimatedSprite>();
        armSprites[LeftArmDown] = GameObject.Find("Zack/Body/LeftArmDown").GetComponent<tk2dAnimatedSprite>();
        armSprites[LeftArmUp] = GameObject.Find("Zack/Body/LeftArmUp").GetComponent<tk2dAnimatedSprite>();
        armSprites[RightArmDown] = GameObject.Find("Zack/Body/RightArmDown").GetComponent<tk2dAnimatedSprite>();
        armSprites[RightArmUp] = GameObject.Find("Zack/Body/RightArmUp").GetComponent<tk2dAnimatedSprite>();
        body = GameObject.Find("Zack/Body").GetComponent<tk2dSprite>();
        damaged = GameObject.Find("Zack/Damaged").GetComponent<tk2dSprite>();
        beaten = GameObject.Find("Zack/Beaten").GetComponent<tk2dSprite>();
        healthBar = GameObject.Find("ZackHealthBar").GetComponent<ProgressBar>();
        TodsView = GameObject.Find("TodsViewCamera/DamageReciver");
        parentHandler = GameObject.Find("_MG_Handler").GetComponent<BattleHandler>();
		tutorialHandler = TutorialHandHandler.instance;
        
        // Only the four attack sprites get callbacks; the idle arms never animate.
        armSprites[LeftArmDown].animationCompleteDelegate += OnAnimationComplete;
        armSprites[LeftArmUp].animationCompleteDelegate += OnAnimationComplete;
        armSprites[RightArmDown].animationCompleteDelegate += OnAnimationComplete;
        armSprites[RightArmUp].animationCompleteDelegate += OnAnimationComplete;

        armSprites[LeftArmDown].animationEventDelegate += OnAnimationEvent;
        armSprites[LeftArmUp].animationEventDelegate += OnAnimationEvent;
        armSprites[RightArmDown].animationEventDelegate += OnAnimationEvent;
        armSprites[RightArmUp].animationEventDelegate += OnAnimationEvent;

        // Hides indices 2 to 5 so that only the idle arms show at the start.
        for (int i = ArmAnimStart; i < ArmCount; i++) {
            armSprites[i].color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        }

        // Clones of this object are named "FireBall(Clone)" by Instantiate, the name
        // OnCollisionEnter checks for.
        FireballTemplate = GameObject.Find("FireBall");
    }

    public void Deserialized() {
        // Health is truncated for the bar, so 47.5 is shown as 47.
        healthBar.Vaule = (int)health;
    }

    // Update is called once per frame
    void Update () {
        Vector3 pos = transform.position;

        nuclationAngle += NuclationAngleSpeed * Time.deltaTime; 
        pos.x = ZackPosX;
        pos.y = basePosY + NuclationAmplitude * Mathf.Pow(Mathf.Sin(nuclationAngle), 2.0f);
        transform.position = pos;
        
        // The bob above keeps running after defeat; only the state logic stops.
        if (isAlive) {
            stateTime += Time.deltaTime;

            if (isDamaged) {
                damagedTime += Time.deltaTime;
                if (damagedTime >= ReleaseDamagedTime) {
                    ReleaseDamaged();
                }
            }
            
            // The state check makes this run once per death, so stateTime is not reset every
            // frame. The attacking arm is hidden at that point.
            if(!parentHandler.isTodAlive && state != ZackState.AttackLongRest) {
                state = ZackState.AttackLongRest;
                stateTime = 0.0f;
                SetArmIdle(true);    
            }
            
            // stateTime keeps growing while the flash or the fade-back runs, so a transition that
            // came due in that time fires on the first frame after both flags clear.
            if (!isDamaged && !isCrossState) {
                switch (state) {
                    case ZackState.StartIdle:
                        if (stateTime >= StartIdleTime) {
                            StartAttack();
                        }
                        break;

                    case ZackState.Attack:
                        // The fireball itself comes from the animation event; this branch only
                        // ends the attack window after 0.75 s.
                        if (stateTime >= AttackTime) {
                            stateTime = 0.0f;
                            SetArmIdle(true);
                            
                            if (attackCount >= AttackCountBeforeLongRest) {
                                attackCount = 0;

                                if (Random.value <= MassiveAttackProbability) {
                                    // The state is set before the animations start because
                                    // OnAnimationEvent dispatches on state.
                                    state = ZackState.MassiveAttack;
                                    StartMassiveAttack();
                                }
                                else {
                                    HideOrLongRest();
                                }
                            }
                            else {
                                state = ZackState.AttackRest;
                            }
                        }
                        break;

                    case ZackState.AttackRest:
                        if (stateTime >= AttackRestTime) {
                            StartAttack();
                        }
                        break;

                    case ZackState.AttackLongRest:
                        // A long rest needs both 2 s to pass and Tod to be alive, so the enemy
                        // waits here for as long as Tod stays dead.
                        if (stateTime >= AttackLongRestTime && parentHandler.isTodAlive) {
                            StartAttack();
                        }
                        break;
                }
            }
        }
    }

    void OnAnimationComplete(tk2dAnimatedSprite sprite, int clipId) {
        // Uses attackArmIndex rather than the sprite passed in.
        SetArmIdle(true);        
    }

    void OnAnimationEvent(tk2dAnimatedSprite sprite, tk2dSpriteAnimationClip clip, tk2dSpriteAnimationFrame frame, int frameNum) {
        // Both the event name and frame 9 must match; any other event frame is ignored.
        if (frame.eventInfo == "Fire" && frameNum == 9) {
            switch (state) {
                case ZackState.Attack:
                    LaunchFireball();
                    break;

                case ZackState.MassiveAttack:
                    // Both down arms play together and each raises this event. Only the left arm's
                    // event starts the volley, so it runs once. Pausing both arms holds their pose
                    // until the volley resumes them.
                    if (sprite == armSprites[LeftArmDown]) {
                        armSprites[LeftArmDown].Pause();
                        armSprites[RightArmDown].Pause();

                        MassiveAttackLaunchFireballs();
                    }
                    break;
            }
        }
    }

    void OnCollisionEnter(Collision collision) {
        // Damage is applied once per matching contact point, so a collision that reports several
        // contacts with one fireball deals damage several times.
        foreach (ContactPoint point  in collision.contacts) {
            if (point.otherCollider.name == "FireBall(Clone)") {
                ReceiveDamage(point.otherCollider.GetComponent<FireBall>().Damage);
            }
        }
    }

    void StartAttack() {
        stateTime = 0.0f;
        state = ZackState.Attack;

        attackCount++;
        // Integer Random.Range leaves out its upper bound, so ArmCount (6) makes 5 the highest
        // possible index.
        attackArmIndex = Random.Range(LeftArmDown, ArmCount); // from LeftArmDown to RightArmUp

        // Shows the chosen attack sprite, starts its animation and hides the idle arm on the same
        // side.
        SetArmIdle(false);
    }

    void LaunchFireball() {
        // The arm needs a child named "FireStartPoint"; the clone spawns 0.5 units toward -z from
        // it.
        Vector3 startFirePos = armSprites[attackArmIndex].transform.FindChild("FireStartPoint").position;
        GameObject go = (GameObject)Instantiate(FireballTemplate, startFirePos + Vector3.back * 0.5f, Quaternion.identity);
        Vector3 deltaPosition = TodsView.transform.position - startFirePos;
        Vector3 resultForce;
        float forceAmplitude = 40.0f;
        // The angle comes from the x and y of the offset to TodsView. Its cosine, halved, feeds
        // force x and its sine feeds force z, with a fixed y of -16. For example, a target
        // straight below gives an angle of -π/2 and a force of (0, -16, -40).
        float forceAngleXZ = Mathf.Atan2(deltaPosition.y, deltaPosition.x);

        resultForce.x = forceAmplitude * Mathf.Cos(forceAngleXZ) / 2;
        resultForce.z = (forceAmplitude * Mathf.Sin(forceAngleXZ));
        resultForce.y = -16.0f;
        go.GetComponent<FireBall>().Damage = Damage;
        go.GetComponent<ParticleSystem>().Play();
        go.rigidbody.AddForce(resultForce, ForceMode.Force);
        // The clone is destroyed after 6 s whether or not it hits anything.
        Destroy(go, 6.0f);

        GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("ZackRoom", "ZakShot");
    }

    void SetArmIdle(bool isIdleVisible) {
        // Passing true hides the attack sprite and shows the idle arm on the same side; passing
        // false does the reverse and starts the animation. For example, index 3 with false makes
        // sprite 3 visible and playing and hides LeftArm.
        armSprites[attackArmIndex].color = isIdleVisible ? colorInvisible : colorVisible;
        if (!isIdleVisible) {            
            armSprites[attackArmIndex].Play();
        }
        
        if (attackArmIndex == LeftArmDown || attackArmIndex == LeftArmUp) {
            armSprites[LeftArm].color = isIdleVisible ? colorVisible : colorInvisible;
        }
        else if (attackArmIndex == RightArmDown || attackArmIndex == RightArmUp) {
            armSprites[RightArm].color = isIdleVisible ? colorVisible : colorInvisible;
        }
    }

    void StartMassiveAttack() {
        // The volley always uses both down arms, so both idle arms are hidden regardless of
        // attackArmIndex.
        armSprites[LeftArm].color = colorInvisible;
        armSprites[RightArm].color = colorInvisible;
        armSprites[LeftArmDown].color = colorVisible;
        armSprites[RightArmDown].color = colorVisible;
        armSprites[LeftArmDown].Play();
        armSprites[RightArmDown].Play();
    }

    /// <summary>
    /// Each call fires one fireball per down arm with x forces of -10·n and +10·n, where n is
    /// massiveAttackCount. The pair therefore spreads wider with each call: n=0 goes straight and
    /// n=3 gets -30 and +30. The method calls itself through Invoke every 0.2 s until it has made
    /// four calls.
    /// </summary>
    void MassiveAttackLaunchFireballs() {
        Vector3 startFirePos = armSprites[LeftArmDown].transform.FindChild("FireStartPoint").position;
        GameObject go = (GameObject)Instantiate(FireballTemplate, startFirePos + Vector3.back * 0.5f, Quaternion.identity);

        go.GetComponent<FireBall>().Damage = Damage;
        go.GetComponent<ParticleSystem>().Play();
        go.rigidbody.AddForce(-10.0f * massiveAttackCount, -16.0f, -40.0f, ForceMode.Force);
        Destroy(go, 6.0f);

        startFirePos = armSprites[RightArmDown].transform.FindChild("FireStartPoint").position;
        go = (GameObject)Instantiate(FireballTemplate, startFirePos + Vector3.back * 0.5f, Quaternion.identity);

        go.GetComponent<FireBall>().Damage = Damage;
        go.GetComponent<ParticleSystem>().Play();
        go.rigidbody.AddForce(10.0f * massiveAttackCount, -16.0f, -40.0f, ForceMode.Force);
        Destroy(go, 6.0f);

        massiveAttackCount++;
        GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("ZackRoom", "ZakShot");

        if (massiveAttackCount < MassiveAttackTotalCount) {
            Invoke("MassiveAttackLaunchFireballs", 0.2f);
        }
        else {
            // After the fourth pair the arms finish their animations, and the volley ends 0.5 s
            // later.
            armSprites[LeftArmDown].Resume();
            armSprites[RightArmDown].Resume();
            Invoke("MassiveAttackFinish", 0.5f);
        }
    }

    void MassiveAttackFinish() {
        armSprites[LeftArm].color = colorVisible;
        armSprites[RightArm].color = colorVisible;
        armSprites[LeftArmDown].color = colorInvisible;
        armSprites[RightArmDown].color = colorInvisible;
        massiveAttackCount = 0;
        // stateTime is not reset here, so time spent in the volley counts toward
        // AttackLongRestTime if a long rest follows.
        SetArmIdle(true);
        HideOrLongRest();
    }
    void HideOrLongRest() {
        // There is a 75% chance to hide and 25% to take a long rest.
        if (Random.value <= HideProbability) {
            state = ZackState.Hide;
            HideStart();
        }
        else {
            state = ZackState.AttackLongRest;
        }
    }
    void HideStart() {
        // The enemy slides to +15 or -15 over 1.5 s, starts back toward 0 at 1.5 s and reaches it
        // at 3 s, when HideFinish runs.
        float sign = Random.Range(0, 2) == 0 ? 1.0f : -1.0f;

        ZackTargetX = sign * HideMoveLength;
        iTween.ValueTo(gameObject, iTween.Hash("from", ZackPosX, "to", ZackTargetX, "time", HideMoveTime, "easetype", iTween.EaseType.easeInOutQuart, "onUpdate", "OnZackPositionUpdate"));
        Invoke("HideReturn", HideMoveTime);
        Invoke("HideFinish", HideWaitTime);
    }

    void HideReturn() {
        iTween.ValueTo(gameObject, iTween.Hash("from", ZackTargetX, "to", 0.0f, "time", HideMoveTime, "easetype", iTween.EaseType.easeInOutQuart, "onUpdate", "OnZackPositionUpdate"));
    }

    void HideFinish() {
        // Entering Attack without StartAttack animates no arm and launches no fireball. Update's
        // Attack case just runs out its 0.75 s and, with attackCount at 0, goes to AttackRest.
        state = ZackState.Attack;
        stateTime = 0.0f;
    }

    void ShortMove() {
        float sign = Random.Range(0, 2) == 0 ? 1.0f : -1.0f;
        float minZackPosX = -15.0f;
        float maxZackPosX = HideMoveLength;

        // Moves 5 units either way from the current x, clamped to -15 to 15. For example, from 12
        // moving right ends at 15.
        ZackTargetX = Mathf.Clamp(ZackPosX + sign * ShortMoveLength, minZackPosX, maxZackPosX);
        iTween.ValueTo(gameObject, iTween.Hash("from", ZackPosX, "to", ZackTargetX, "time", ShortMoveTime, "easetype", iTween.EaseType.easeInOutQuart, "onUpdate", "OnZackPositionUpdate"));
    }

    /// <summary>
    /// iTween calls this by name as the onUpdate target; Update applies the value to the transform.
    /// </summary>
    void OnZackPositionUpdate(float value) {
        ZackPosX = value;
    }

    void ReceiveDamage(float damage) {
        // Hits after defeat are ignored. This also keeps OnGameCompleted to a single call.
        if (!isAlive) {
            return;
        }
        isDamaged = true;
        damagedTime = 0.0f;

        // While the tutorial is active, hits flash and may move the enemy but cost no health.
        // Health can go below zero: 4 minus 5 gives -1, which triggers defeat.
        if (health > 0.0f && !tutorialHandler.isActive) {
            health -= damage;
            healthBar.Vaule = (int)health;
        }

        if (health <= 0.0f) {
            isAlive = false;
            iTween.ColorTo(beaten.gameObject, iTween.Hash("a", 1.0f, "time", MassiveAttackProbability));
            iTween.ColorTo(body.gameObject, iTween.Hash("a", 0.0f, "time", MassiveAttackProbability));
            parentHandler.OnGameCompleted();
        }
        else {
            // The hit flash cross-fades the body out and the damaged sprite in over 0.15 s; Update
            // ends it through ReleaseDamaged.
            iTween.ColorTo(damaged.gameObject, iTween.Hash("a", 1.0f, "time", ReleaseDamagedTime));
            iTween.ColorTo(body.gameObject, iTween.Hash("a", 0.0f, "time", ReleaseDamagedTime));
        }
        
        // This can also fire on the killing hit.
        if (Random.value < ShortMoveProbability) {
            Invoke("ShortMove", ShortMoveDelay);
        }

        GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("ZackRoom", "Zak_Damaged");
    }

    void ReleaseDamaged() {
        isDamaged = false;
        isCrossState = true;
        // The body tween leaves out children, so the attack sprites under Zack/Body keep their own
        // alpha. The two idle arms are faded back separately.
        iTween.ColorTo(body.gameObject, iTween.Hash("a", 1.0f, "time", ReleaseDamagedTime, "includechildren", false));
        iTween.ColorTo(armSprites[LeftArm].gameObject, iTween.Hash("a", 1.0f, "time", ReleaseDamagedTime));
        iTween.ColorTo(armSprites[RightArm].gameObject, iTween.Hash("a", 1.0f, "time", ReleaseDamagedTime));
        iTween.ColorTo(damaged.gameObject, iTween.Hash("a", 0.0f, "time", ReleaseDamagedTime, "oncomplete", "ReleaseDamagedFinish", "oncompletetarget", gameObject));        
    }

    void ReleaseDamagedFinish() {
        isCrossState = false;
    }
}
