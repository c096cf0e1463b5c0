/*
 * Drives a controllable 2D platformer character built on Characters. Each Update reads the
 * controller and queues short-lived action requests. It then tracks ground contact and coyote
 * time, and runs one branch of a state machine keyed by nuevoEstado that sets velocity, plays
 * animator states and picks the next state. Jump, attack, shot, shield and crouch requests pass
 * through inputBuffer, a queue of strings that handlers read at its head and that delayed
 * QuitAction calls drain, so a press can still act a few frames later. After the switch, Update
 * resizes the collider and runs the god-granted abilities and the death check; instances flagged
 * npc skip all of this.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Cinemachine;

public class Player : Characters
{

    /// <summary>
    /// States with a t prefix are the windows between combo hits, where a buffered attack chains to
    /// the next hit and other input can cancel the combo.
    /// </summary>
    public enum PlayerState { Quieto, Corriendo, Salto, Caida, Escudo, Agachado, Escudo_agachado, PrimerAtaque, t1, SegundoAtaque, t2, TercerAtaque, t3 , Ataque_aire,t_aire,Ataque_agachado, t_agachado, Disparo, Disparo_aire, Disparo_agachado, Leyendo, Rezando};
    [Header("Estados del jugador")]
    [ConditionalHide("npc", true, true)]
    public PlayerState nuevoEstado;
    [Header("Acciones")]
    [HideInInspector]
    public bool puedeSaltar;
    /// <summary>
    /// Refreshed from the controller at the top of each Update, except usaArco, which only some
    /// state handlers recompute and which otherwise keeps its last value.
    /// </summary>
    bool saltar, agachado, usaEscudo, usaArma, usaArco, interactua, movimiento, nuevoMovimiento;


    [Header("Salto")]
    [ConditionalHide("npc", true, true)]
    [Range(0f, 0.3f)]
    [SerializeField] float coyoteTimeTotal = 0.1f;
    [ConditionalHide("npc", true, true)]
    [Range(1f, 10f)]
    [SerializeField] float poderDeSalto;
    [ConditionalHide("npc", true, true)]
    [Range(0f, 1f)]
    [SerializeField] float tiempoTotalDeSalto;
    bool estaSaltando;
    /// <summary>
    /// tiempoRestanteDeSalto counts down while the jump is held. coyoteTimeRestante counts up while
    /// airborne and goes back to 0 on ground.
    /// </summary>
    float tiempoRestanteDeSalto, coyoteTimeRestante;
    /// <summary>
    /// Jumps spent since the last reset; SaltoInicial allows a new jump only while it is below 1.
    /// </summary>
    int saltosTotales;
    /// <summary>
    /// Set once coyote time runs out or by FixJumps; the next grounded frame clears saltosTotales
    /// and this flag.
    /// </summary>
    bool reiniciarSaltos;

    [Header("Salto de Hermes")]
    [ConditionalHide("npc", true, true)]
    [SerializeField] float hermesJumpPower;
    [ConditionalHide("npc", true, true)]
    [SerializeField] float hermesJumpTime;
    bool hermesJump;
    float hermesJumpCounter;
    int hermesCount;
    /// <summary>
    /// Maximum Hermes boosts per airborne stretch; hermesCount is compared against it and reset
    /// whenever puedeSaltar is true.
    /// </summary>
    int hermesCharge = 2;
    /// <summary>
    /// Seconds spent gliding in the current airborne stretch and the limit for it; HermesFly
    /// recomputes the limit every frame from favorHermes.
    /// </summary>
    float flyCurrentTime, flyMaxTime;
    bool canfly;

    [Header("Disparo de flechas")]
    [ConditionalHide("npc", true, true)]
    [SerializeField] GameObject flecha;
    [ConditionalHide("npc", true, true)]
    [SerializeField] float recti_x;
    [ConditionalHide("npc", true, true)]
    [SerializeField] float recti_y;
    [ConditionalHide("npc", true, true)]
    [SerializeField] float recti_y_agachado;
    [ConditionalHide("npc", true, true)]
    [SerializeField] float cadenciaDisparo;
    [ConditionalHide("npc", true, true)]
    public int carcajActual = 12;
    [ConditionalHide("npc", true, true)]
    public int carcajMax = 12;
    /// <summary>
    /// Cleared while standing inside a Tutorial trigger so Fire 2 reads instead of raising the
    /// shield; restored on leaving a Tutorial or Templo trigger.
    /// </summary>
    bool puedeCubrir = true;
    /// <summary>
    /// Cleared when a shot request is queued and set again by RecargarArco once cadenciaDisparo
    /// seconds have passed.
    /// </summary>
    bool puedeDisparar = true;
    [HideInInspector]
    public bool shieldReady = true;

    [Header("Atributos")]
    [ConditionalHide("npc", true, true)]
    public int saludActual;
    [ConditionalHide("npc", true, true)]
    public int magiaActual;
    [ConditionalHide("npc", true, true)]
    public float aguanteActual;
    [ConditionalHide("npc", true, true)]
    public int saludMax;
    [ConditionalHide("npc", true, true)]
    public int magiaMax;
    [ConditionalHide("npc", true, true)]
    public float aguanteMax;
    [ConditionalHide("npc", true, true)]
    public Image indicadorAguante;
    [ConditionalHide("npc", true, true)]
    public Image efectoAguante;

    [Header("Colliders")]
    [ConditionalHide("npc", true, true)]
    [SerializeField] Vector2 offset;
    [ConditionalHide("npc", true, true)]
    [SerializeField] Vector2 size;
    [Header("Ataque")]
    [ConditionalHide("npc", true, true)]
    [SerializeField] int daño = 10;
    [ConditionalHide("npc", true, true)]
    [SerializeField] float hitRadius;
    //Puntos de impacto
    [ConditionalHide("npc", true, true)]
    [SerializeField] Transform zonaDeImpacto;
    [ConditionalHide("npc", true, true)]
    [SerializeField] Transform zonaDeImpacto_agachado;
    [ConditionalHide("npc", true, true)]
    [SerializeField] LayerMask capaDeEnemigos;
    [ConditionalHide("npc", true, true)]
    [SerializeField] Vector2 offset_agachado;
    [ConditionalHide("npc", true, true)]
    [SerializeField] Vector2 size_agachado;
    [ConditionalHide("npc", true, true)]
    [SerializeField] Vector2 offset_cayendo;
    [ConditionalHide("npc", true, true)]
    [SerializeField] Vector2 size_cayendo;

    [Header("Particulas")]
    [ConditionalHide("npc", true, true)]
    [SerializeField] GameObject ps_effectoDePolvo;
    [ConditionalHide("npc", true, true)]
    [SerializeField] Transform zonaDelEffecto;

    [ConditionalHide("npc", true, true)]
    private Coroutine ultimaRegeneracion;
    [ConditionalHide("npc", true, true)]
    private bool regenerando;

    [Header("Nivel de poder de cada dios")]
    [HideInInspector]
    public int favorAtenea = 1;
    int favorDemeter = 1, favorHermes = 4, favorHestia, favorApolo, favorAfrodita, favorAres, favorPoseidon, favorArtemisa, favorHefesto, favorZeus, favorHera;
    [Header("Componentes y otros")]
    BoxCollider2D bc2d;
    AudioSource audioSource;
    AnimatorStateInfo animatorState;
    Vector2 start_bc2d_offset;
    Vector2 start_bc2d_size;
    Vector3 start_position;
    /// <summary>
    /// How long a queued attack survives before QuitAction removes the queue head. It is set to
    /// 0.75 in Quieto and 0.2 in Agachado, so the buffer window depends on the state in which the
    /// press happens.
    /// </summary>
    float tiempoInputBuffer;
    /// <summary>
    /// Set by AirAttacks when the character lands mid air attack; it sends the first or second hit
    /// straight to the t3 window and is cleared when a melee hit reaches its follow-up animation.
    /// </summary>
    bool vieneDeCaer;
    /// <summary>
    /// Holds "jump", "attack", "shot", "move", "shield", "cover" and "noCover" requests. Handlers
    /// only Peek and Dequeue the head, so an entry blocks the ones behind it until it is consumed
    /// or expires.
    /// </summary>
    Queue<string> inputBuffer;
    Queue<string> moveBuffer;
    

    private void Awake()
    {
        // Runs before Start, so the tag, object name and sprite already match nombre when other
        // scripts start.
        Refresh();
    }
    
    void Start()
    {
        base.Start();
        // npc instances return before the collider, audio source and queues are created, and
        // Update returns early for them too, so these members stay unset for them.
        if (npc) return;
        bc2d = GetComponent<BoxCollider2D>();
        audioSource = GetComponent<AudioSource>();
        // Respawn point used by CheckIsDead.
        start_position = transform.position;
        inputBuffer = new Queue<string>();
        moveBuffer = new Queue<string>();
    }

    IEnumerator RecargarArco()
    {
        // Shot cooldown; started when a shot animation finishes, so the shot's full duration plus
        // cadenciaDisparo passes before the next shot.
        yield return new WaitForSeconds(cadenciaDisparo);
        puedeDisparar = true;
    }
    
    void Update()
    {
        base.Update();
        if (npc) return;

        // During a cinematic the character is held in Idle with no horizontal velocity, and no
        // input, state or ability logic runs.
        if (enCinematica)
        {
            if (!animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
            {
                animator.Play("Idle");
            }
            rb2d.velocity = new Vector2(0, rb2d.velocity.y);
            return;
        }

        // Stamina can drop below zero through TakeDamage, so the ratio is clamped at 0 before it
        // fills the bar.
        float nivelDeAguante = aguanteActual / aguanteMax;
        if (nivelDeAguante < 0)
        {
            nivelDeAguante = 0;
        }
        indicadorAguante.fillAmount = nivelDeAguante;
        // The secondary bar trails the real one at 0.5 fill per second; a drop from 1 to 0.5 takes
        // it about one second to catch up.
        efectoAguante.fillAmount = Mathf.MoveTowards(efectoAguante.fillAmount, nivelDeAguante, 0.5f * Time.deltaTime);
        //Inputs de ataque y moverse
        usaArma = Input.GetButtonDown("Fire 1");
        usaEscudo = Input.GetButton("Fire 2") && puedeCubrir;
        agachado = Input.GetAxisRaw("Vertical") <= -0.9f;
        movimiento = Axis.LeftStick.Left() || Axis.LeftStick.Right();
        saltar = Input.GetButtonDown("Jump");
        interactua = Input.GetButton("Fire 5")||Input.GetButton("Fire 2");

        // Each request is queued and a QuitAction is scheduled. QuitAction removes whatever is at
        // the head, not this exact entry, so expiry works because entries are removed in the order
        // they were added.
        if (saltar) {
            inputBuffer.Enqueue("jump");
            Invoke("QuitAction", 0.2f);            
        }

        if (usaArma) {        
            inputBuffer.Enqueue("attack");
            Invoke("QuitAction", tiempoInputBuffer);            
        }
        // usaArco was set by the previous frame's state handler, so a shot request is queued one
        // frame after the press; clearing puedeDisparar stops the next recompute from queuing it
        // again.
        if (usaArco) {
            puedeDisparar = false;
            inputBuffer.Enqueue("shot");
            Invoke("QuitAction", 0.2f);            
        }        
                
        // On ground the coyote timer restarts and jumping is allowed. In the air, jumping stays
        // allowed for coyoteTimeTotal seconds: with 0.1 at 60 fps that is about six frames after
        // leaving a ledge.
        if (detectaSuelo)
        {
            if (reiniciarSaltos)
            {
                saltosTotales = 0;
                reiniciarSaltos = false;
            }
            coyoteTimeRestante = 0;
            puedeSaltar = true;
        }
        else
        {
            coyoteTimeRestante += Time.deltaTime;
            if (coyoteTimeRestante > coyoteTimeTotal)
            {
                puedeSaltar = false;                
                reiniciarSaltos = true;                
            }
        }

        animator.SetFloat("Speed Y", rb2d.velocity.y);
        animator.SetBool("Grounded", detectaSuelo);

        switch (nuevoEstado)
        {
            case PlayerState.Quieto:
                //Parado
                tiempoInputBuffer = 0.75f;
                // Quieto and Corriendo share StopAndRun and differ only in the idle/run check
                // after it, which uses whether horizontal velocity is zero.
                StopAndRun();

                if (Mathf.Abs(rb2d.velocity.x) > 0)
                {
                    animator.Play("Run");
                    nuevoEstado = PlayerState.Corriendo;
                }

                break;
            case PlayerState.Corriendo:
                //Corriendo
                StopAndRun();

                if (rb2d.velocity.x == 0f)
                {
                    animator.Play("Idle");
                    nuevoEstado = PlayerState.Quieto;
                }
                break;
            case PlayerState.Salto:
                //Saltando
                usaArco = Input.GetButtonDown("Fire 3") && carcajActual > 0 && puedeDisparar;
                Movimiento(true, true);
                SaltoInicial();

                // The switch to Falling happens on the first frame vertical velocity turns
                // negative.
                if (rb2d.velocity.y < 0)
                {
                    animator.Play("Falling");
                    nuevoEstado = PlayerState.Caida;
                }

                if (usaEscudo)
                {
                    SoundManager.CrearSonido(audioClips[4], transform.position, false);
                    animator.Play("Shield");
                    nuevoEstado = PlayerState.Escudo;
                }

                // A buffered attack or shot in mid air replaces the jump; a buffered jump at the
                // head stays there until it expires.
                if (inputBuffer.Count > 0) {
                    if (inputBuffer.Peek() == "attack")
                    {
                        inputBuffer.Dequeue();
                        animator.Play("Ataque Aire 3");
                        nuevoEstado = PlayerState.Ataque_aire;
                    }
                    else if (inputBuffer.Peek() == "shot") {
                        inputBuffer.Dequeue();
                        animator.Play("AirShot");
                        nuevoEstado = PlayerState.Disparo_aire;
                    }
                }

                break;
            case PlayerState.Caida:
                //Cayendo

                usaArco = Input.GetButtonDown("Fire 3") && carcajActual > 0 && puedeDisparar;
                Movimiento(true, true);

                // Dust and landing sound fire on the grounded frame. puedeSaltar was set true
                // earlier in the same Update, so the state leaves Caida in that frame.
                if (detectaSuelo) {
                    Instantiate(ps_effectoDePolvo, zonaDelEffecto.transform.position, Quaternion.identity);
                    SoundManager.CrearSonido(audioClips[2], transform.position, false);
                }                

                if (puedeSaltar) {
                    if (Mathf.Abs(rb2d.velocity.x) > 0){
                        animator.Play("Run");
                        nuevoEstado = PlayerState.Corriendo;
                    }
                    else{
                        animator.Play("Idle");
                        nuevoEstado = PlayerState.Quieto;
                    }
                }

                if (usaEscudo){
                    SoundManager.CrearSonido(audioClips[4], transform.position, false);
                    animator.Play("Shield");
                    nuevoEstado = PlayerState.Escudo;
                }

                if (inputBuffer.Count > 0) {
                    if (inputBuffer.Peek() == "attack") {
                        inputBuffer.Dequeue();
                        animator.Play("Ataque Aire 3");
                        nuevoEstado = PlayerState.Ataque_aire;
                    }
                    else if (inputBuffer.Peek() == "shot") {
                        inputBuffer.Dequeue();
                        animator.Play("AirShot");
                        nuevoEstado = PlayerState.Disparo_aire;
                    }
                }
                break;
            case PlayerState.Agachado:
                //Agachado
                usaArco = Input.GetButtonDown("Fire 3") && carcajActual > 0 && puedeDisparar;
                tiempoInputBuffer = 0.2f;
                Movimiento(false, true);
                // Crouching allows turning but not horizontal movement; velocity is zeroed after
                // Movimiento.
                rb2d.velocity = new Vector2(0, rb2d.velocity.y);

                if (!agachado) {
                    animator.Play("Idle");
                    nuevoEstado = PlayerState.Quieto;
                }

                if (usaEscudo){
                    SoundManager.CrearSonido(audioClips[4], transform.position, false);
                    // Crouch-shield, attack and shot checks run in order, so if several are active
                    // the shot wins.
                    nuevoEstado = PlayerState.Escudo_agachado;
                    animator.Play("ShieldCover");
                }
                if (usaArma)
                {
                    animator.Play("Ataque Agachado 1");
                    nuevoEstado = PlayerState.Ataque_agachado;
                }
                if (usaArco) {
                    animator.Play("CoverShot");
                    nuevoEstado = PlayerState.Disparo_agachado;
                }

                break;
            case PlayerState.Escudo_agachado:
                //Agachado y escudo
                Movimiento(false, true);
                rb2d.velocity = new Vector2(0, rb2d.velocity.y);

                // Releasing crouch leads to standing shield and releasing shield leads to crouch;
                // if both are released, Agachado is set last, and its own check moves on to Idle
                // next frame.
                if (!agachado) {
                    animator.Play("Shield");
                    nuevoEstado = PlayerState.Escudo;
                }
                if (!usaEscudo) {
                    animator.Play("Cover");
                    nuevoEstado = PlayerState.Agachado;
                }
                               
                break;
            case PlayerState.Escudo:
                //Escudo
                if (detectaSuelo)
                {
                    Movimiento(false, true);
                    rb2d.velocity = new Vector2(0, rb2d.velocity.y);
                }
                else
                {
                    Movimiento(true, false);
                }

                // Crouching into shield needs puedeSaltar, so it can also happen within coyote
                // time just after leaving the ground.
                if (agachado && puedeSaltar)
                {
                    animator.Play("ShieldCover");
                    nuevoEstado = PlayerState.Escudo_agachado;
                }                

                if (!usaEscudo)
                {
                    if (detectaSuelo)
                    {
                        animator.Play("Idle");
                        nuevoEstado = PlayerState.Quieto;
                    }
                    else
                    {
                        animator.Play("Falling");
                        nuevoEstado = PlayerState.Caida;
                    }
                }
                
                break;
            case PlayerState.PrimerAtaque:
                //Primer ataque
                if (vieneDeCaer)
                {
                    MeleeAttacks("T1", PlayerState.t3);
                }
                else
                {
                    MeleeAttacks("T1", PlayerState.t1);
                }

                break;
            case PlayerState.SegundoAtaque:
                //Segundo Ataque
                if (vieneDeCaer)
                {
                    MeleeAttacks("T2", PlayerState.t3);
                }
                else
                {
                    MeleeAttacks("T2", PlayerState.t2);
                }
                break;
            // The three-hit combo runs PrimerAtaque, t1, SegundoAtaque, t2, TercerAtaque, t3 and
            // back to PrimerAtaque. Each hit state waits for its follow-up animation (T1, T2 or
            // T3) before opening the window.
            case PlayerState.TercerAtaque:
                //TercerAtaque                
                MeleeAttacks("T3", PlayerState.t3);
                break;
            case PlayerState.t1:
                //t1
                TransitionsMelee("Attack2", PlayerState.SegundoAtaque);
                break;
            case PlayerState.t2:
                //t2
                TransitionsMelee("Attack3", PlayerState.TercerAtaque);
                break;
            case PlayerState.t3:
                //t3
                TransitionsMelee("Attack1", PlayerState.PrimerAtaque);
                break;
            case PlayerState.Ataque_aire:
                //Ataque_aire
                AirAttacks("Attack3",PlayerState.TercerAtaque,"T3 Aire", PlayerState.t_aire);

                break;
            case PlayerState.t_aire:
                //T_aire
                TransitionsAir("Ataque Aire 3", PlayerState.Ataque_aire);

                break;
            case PlayerState.Ataque_agachado:
                //Ataque_agachado
                CoverAttacks("T1 Agachado", PlayerState.t_agachado);
                break;
            case PlayerState.t_agachado:
                //T_agachado
                TransitionsCover("Ataque Agachado 1", PlayerState.Ataque_agachado);
                break;
            // The shot state only waits for the animation to end; the arrow comes from Disparar,
            // which the code here does not call.
            case PlayerState.Disparo:
                //Disparando
                GetAnim();
                rb2d.velocity = new Vector2(0, rb2d.velocity.y);

                if (animatorState.normalizedTime >= 1)
                {
                    StartCoroutine(RecargarArco());
                    animator.Play("Idle");
                    nuevoEstado = PlayerState.Quieto;
                }
                
                break;
            case PlayerState.Disparo_aire:
                //Disparando en el aire
                GetAnim();

                Movimiento(true, false);
                // Landing before 95% of the air shot continues into GroundShot at the same elapsed
                // time instead of restarting it.
                if (puedeSaltar && (animatorState.normalizedTime<0.95f)) {
                    OverlapAnimation("GroundShot");
                    nuevoEstado = PlayerState.Disparo;  
                }

                if (animatorState.normalizedTime >= 1)
                {      

                    StartCoroutine(RecargarArco());
                    // When the air shot ends off the ground, vertical velocity picks Jump or
                    // Falling; at exactly 0 neither check passes and the state stays Disparo_aire.
                    if (puedeSaltar)
                    {
                        animator.Play("Idle");
                        nuevoEstado = PlayerState.Quieto;
                    }
                    else {
                        if (rb2d.velocity.y > 0)
                        {
                            animator.Play("Jump");
                            nuevoEstado = PlayerState.Salto;
                        }
                        if (rb2d.velocity.y < 0)
                        {
                            animator.Play("Falling");
                            nuevoEstado = PlayerState.Caida;
                        }
                    }
                }
                break;
            case PlayerState.Disparo_agachado:
                //Disparando agachado
                usaArco = Input.GetButtonDown("Fire 3") && carcajActual > 0 && puedeDisparar;
                GetAnim();
                if (animatorState.normalizedTime >= 1)
                {
                    StartCoroutine(RecargarArco());
                    if (agachado)
                    {
                        animator.Play("Cover");
                        nuevoEstado = PlayerState.Agachado;
                    }
                    else
                    {
                        animator.Play("Idle");
                        nuevoEstado = PlayerState.Quieto;
                    }
                }
                break;
            case PlayerState.Leyendo:
                //Parado leyendo un libro
                animator.Play("Idle");
                rb2d.velocity = new Vector2(0, rb2d.velocity.y);

                if (Input.GetButtonUp("Fire 5")|| Input.GetButtonUp("Fire 2"))
                {
                    nuevoEstado = PlayerState.Quieto;
                }
                break;
            // Rezando only holds the character still; it leaves the state through DejarDeRezar.
            case PlayerState.Rezando:
                rb2d.velocity = new Vector2(0, rb2d.velocity.y);
                break;
        }
        // Hermes boosts and the glide recharge whenever jumping is allowed again, which includes
        // coyote time.
        if (puedeSaltar)
        {
            hermesCount = 0;
            flyCurrentTime = 0f;
            canfly = true;
        }
        // These run after the switch, so they see the state and velocity chosen this frame and can
        // override vertical velocity and gravity set by the handlers.
        AdaptarCollider();
        HeraHelerMe();        
        HermesJump();
        HermesFly();
        CheckIsDead();
    }

    /// <summary>
    /// Starts the new state at the same elapsed seconds as the current one: normalized 0.5 of a 0.8
    /// s clip starts the new state 0.4 s in. This assumes both clips are timed alike.
    /// </summary>
    void OverlapAnimation(string newStateName) {
        float normalizedTime = animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
        float timeLength = animator.GetCurrentAnimatorStateInfo(0).length;
        animator.PlayInFixedTime(newStateName, 0, normalizedTime * timeLength);
    }

    /// <summary>
    /// Caches layer 0's current state in animatorState for the handler that called it; readings go
    /// stale if read in a later frame without calling again.
    /// </summary>
    void GetAnim() {
        animatorState = animator.GetCurrentAnimatorStateInfo(0);
    }

    /// <summary>
    /// Animation follows ground contact at once, but the logical state only changes to Salto or
    /// Caida once coyote time has run out, so ledge grace keeps the ground state. Zero vertical
    /// velocity changes neither.
    /// </summary>
    void CheckNoGround(){
        if (!detectaSuelo)
        {
            if (rb2d.velocity.y > 0)
            {
                animator.Play("Jump");                
                Movimiento(true, true);
            }
            else if (rb2d.velocity.y < 0)
            {
                animator.Play("Falling");
                Movimiento(true, true);
            }
        }
        if (!puedeSaltar)
        {
            if (rb2d.velocity.y > 0)
            {
                SoundManager.CrearSonido(audioClips[0], transform.position, false);
                nuevoEstado = PlayerState.Salto;
            }
            else if (rb2d.velocity.y < 0)
            {
                nuevoEstado = PlayerState.Caida;
            }
        }
    }

    /// <summary>
    /// Used by the air window to land. It plays dust and the landing sound and picks Run or Idle
    /// from horizontal speed.
    /// </summary>
    void CheckGround() {
        if (detectaSuelo)
        {
            Instantiate(ps_effectoDePolvo, zonaDelEffecto.transform.position, Quaternion.identity);
            SoundManager.CrearSonido(audioClips[2], transform.position, false);
            if (Mathf.Abs(rb2d.velocity.x)>0)
            {
                animator.Play("Run");
                nuevoEstado = PlayerState.Corriendo;
            }
            else
            {
                animator.Play("Idle");
                nuevoEstado = PlayerState.Quieto;
            }
        }
        
    }

    /// <summary>
    /// Ground handler for Quieto and Corriendo. It runs movement, jump and airborne checks first,
    /// and returns before the ground-only actions while airborne. Crouch, shield and a buffered
    /// attack are checked in that order, and later ones overwrite earlier ones.
    /// </summary>
    void StopAndRun()  {
        usaArco = Input.GetButtonDown("Fire 3") && carcajActual > 0 && puedeDisparar;
        Movimiento(true, true);
        SaltoInicial();
        CheckNoGround();
                
        if (!detectaSuelo)
        {
            return;
        }
        if (agachado)
        {
            animator.Play("Cover");
            nuevoEstado = PlayerState.Agachado;
        }

        if (usaEscudo)
        {
            SoundManager.CrearSonido(audioClips[4], transform.position, false);
            animator.Play("Shield");
            nuevoEstado = PlayerState.Escudo;
        }

        if (inputBuffer.Count > 0) {
            if (inputBuffer.Peek() == "attack")
            {
                inputBuffer.Dequeue();
                animator.Play("Attack1");
                nuevoEstado = PlayerState.PrimerAtaque;
                return;
            }
            else if (inputBuffer.Peek() == "shot") {                
                animator.Play("GroundShot");
                nuevoEstado = PlayerState.Disparo;
            }

        }
        
    }

    /// <summary>
    /// Runs every frame of a hit: it pins horizontal speed to 0 and queues move, shield and crouch
    /// intents with 0.1 s lifetimes for the following window. The state advances only once the
    /// animator has moved into nextAnimation.
    /// </summary>
    void MeleeAttacks(string nextAnimation, PlayerState nextState) {
        
        rb2d.velocity = new Vector2(0, rb2d.velocity.y);
        // A new combo starts without a pending move, so the t1 and t2 windows do not break into
        // running until a move is seen.
        if (nuevoEstado == PlayerState.PrimerAtaque)
        {
            nuevoMovimiento = false;
        }
        
        
        if (movimiento) {
            inputBuffer.Enqueue("move");
            Invoke("QuitAction", 0.1f);            
        }

        if (usaEscudo) {
            inputBuffer.Enqueue("shield");
            Invoke("QuitAction", 0.1f);
        }

        if (agachado) {
            inputBuffer.Enqueue("cover");
            Invoke("QuitAction", 0.1f);
        }


        GetAnim();        
        if (animatorState.IsName(nextAnimation))
        {
            vieneDeCaer = false;
            nuevoEstado = nextState;
        }
    }

    /// <summary>
    /// Handles a combo window. Movement can cancel into running, at once in t3 and only after a
    /// move intent in t1 or t2. Shield, crouch and buffered requests are checked next, then jump,
    /// airborne and Idle; later checks overwrite earlier ones within the frame.
    /// </summary>
    void TransitionsMelee(string nextAnimation, PlayerState nextState) {
        
        GetAnim();
        
        if (nuevoEstado==PlayerState.t3)
        {
            Movimiento(true, true);
            if (Mathf.Abs(rb2d.velocity.x) > 0)
            {
                animator.Play("Run");
                nuevoEstado = PlayerState.Corriendo;
            }
        }
        else {
            if (nuevoMovimiento) {
                Movimiento(true, true);
                if (Mathf.Abs(rb2d.velocity.x) > 0)
                {
                    animator.Play("Run");
                    nuevoEstado = PlayerState.Corriendo;
                }
            }
            // Only a move at the head of the queue counts; a held stick also sets nuevoMovimiento
            // directly, so running starts on the next frame's check.
            if (inputBuffer.Count > 0 && inputBuffer.Peek() == "move") {
                inputBuffer.Dequeue();
                nuevoMovimiento = true;
            }
            if (movimiento) {
                nuevoMovimiento = true;
            }
        }

        if (usaEscudo)
        {
            SoundManager.CrearSonido(audioClips[4], transform.position, false);
            animator.Play("Shield");
            nuevoEstado = PlayerState.Escudo;
        }

        if (agachado) {
            animator.Play("Cover");
            nuevoEstado = PlayerState.Agachado;
        }        

        if (inputBuffer.Count > 0) {
            if (inputBuffer.Peek() == "attack")
            {
                inputBuffer.Dequeue();
                animator.Play(nextAnimation);
                nuevoEstado = nextState;
            }
            else if (inputBuffer.Peek() == "shot")
            {
                inputBuffer.Dequeue();
                animator.Play("GroundShot");
                nuevoEstado = PlayerState.Disparo;
            }
            else if (inputBuffer.Peek() == "shield")
            {
                inputBuffer.Dequeue();
                SoundManager.CrearSonido(audioClips[4], transform.position, false);
                animator.Play("Shield");
                nuevoEstado = PlayerState.Escudo;
            }
            else if (inputBuffer.Peek() == "cover")
            {
                inputBuffer.Dequeue();                
                animator.Play("Cover");
                nuevoEstado = PlayerState.Agachado;
            }
        }

        if (detectaSuelo) {
            SaltoInicial();
        }

        CheckNoGround();        

        // When the animator has returned to Idle by itself, the window closes and the combo ends.
        if (animatorState.IsName("Idle"))
        {
            nuevoEstado = PlayerState.Quieto;
        }
    }

    /// <summary>
    /// Air attack frame: horizontal movement stays but facing is frozen. Landing before 95% of the
    /// animation hands it to a ground state via OverlapAnimation; otherwise it waits for
    /// nextAnimation to open the air window.
    /// </summary>
    void AirAttacks(string overlapAnimation, PlayerState overlapState, string nextAnimation, PlayerState nextState)
    {
        GetAnim();
        Movimiento(true, false);

        if (puedeSaltar && (animatorState.normalizedTime<0.95f)) {
            vieneDeCaer = true;
            OverlapAnimation(overlapAnimation);
            nuevoEstado = overlapState;
        }

        if (usaEscudo) {
            inputBuffer.Enqueue("shield");
            Invoke("QuitAction", 0.1f);
        }
        

        if (animatorState.IsName(nextAnimation))
        {
            nuevoEstado = nextState;
        }
    }

    /// <summary>
    /// Air combo window. It lands through CheckGround, then lets shield or buffered requests
    /// override, and finally copies the animator's own Idle, Jump or Falling state into
    /// nuevoEstado.
    /// </summary>
    void TransitionsAir(string nextAnimation, PlayerState nextState) {
        GetAnim();
        Movimiento(true, false);
        CheckGround();

        if (usaEscudo) {
            SoundManager.CrearSonido(audioClips[4], transform.position, false);
            animator.Play("Shield");
            nuevoEstado = PlayerState.Escudo;
        }

        if (inputBuffer.Count > 0) {
            if (inputBuffer.Peek() == "attack") {
                inputBuffer.Dequeue();
                animator.Play(nextAnimation);
                nuevoEstado = nextState;
            }
            else if (inputBuffer.Peek() == "shield") {
                inputBuffer.Dequeue();
                SoundManager.CrearSonido(audioClips[4], transform.position, false);
                animator.Play("Shield");
                nuevoEstado = PlayerState.Escudo;
            }
            else if (inputBuffer.Peek() == "shot") {
                inputBuffer.Dequeue();
                animator.Play("AirShot");
                nuevoEstado = PlayerState.Disparo_aire;
            }
        }

        if (animatorState.IsName("Idle"))
        {
            animator.Play("Idle");
            nuevoEstado = PlayerState.Quieto;
        }
        else if (animatorState.IsName("Jump"))
        {
            animator.Play("Jump");
            nuevoEstado = PlayerState.Salto;
        }
        else if (animatorState.IsName("Falling"))
        {
            animator.Play("Falling");
            nuevoEstado = PlayerState.Caida;
        }

    }

    /// <summary>
    /// Crouch attack frame. Releasing crouch queues "noCover" and a shield press queues "shield"
    /// for the following window, and the state moves on once the follow-up animation plays.
    /// </summary>
    void CoverAttacks(string nextAnimation, PlayerState nextState)
    {
        
        GetAnim();
        if (!agachado)
        {
            inputBuffer.Enqueue("noCover");
            Invoke("QuitAction", 0.1f);
        }
        if (usaEscudo) {
            inputBuffer.Enqueue("shield");
            Invoke("QuitAction", 0.1f);
        }
        

        if (animatorState.IsName(nextAnimation))
        {
            nuevoEstado = nextState;
        }
    }

    /// <summary>
    /// Crouch combo window. Buffered attack, shot, "noCover" or "shield" decide the next state, and
    /// reaching the Cover animation drops back to Agachado.
    /// </summary>
    void TransitionsCover(string nextAnimation, PlayerState nextState)
    {
        
        GetAnim();
        if (!agachado)
        {
            inputBuffer.Enqueue("noCover");
            Invoke("QuitAction", 0.1f);
        }

        if (usaEscudo) {
            SoundManager.CrearSonido(audioClips[4], transform.position, false);
            animator.Play("Shield");
            nuevoEstado = PlayerState.Escudo;
        }

        if (inputBuffer.Count > 0) {
            if (inputBuffer.Peek() == "attack") {
                inputBuffer.Dequeue();
                animator.Play(nextAnimation);
                nuevoEstado = nextState;
            }
            else if (inputBuffer.Peek() == "shot") {
                inputBuffer.Dequeue();
                animator.Play("CoverShot");
                nuevoEstado = PlayerState.Disparo_agachado;
            }
            else if (inputBuffer.Peek() == "noCover")
            {
                inputBuffer.Dequeue();
                animator.Play("Idle");
                nuevoEstado = PlayerState.Quieto;
            }
            else if (inputBuffer.Peek() == "shield")
            {
                inputBuffer.Dequeue();
                SoundManager.CrearSonido(audioClips[4], transform.position, false);
                animator.Play("ShieldCover");
                nuevoEstado = PlayerState.Escudo_agachado;
            }
        }

        if (animatorState.IsName("Cover"))
        {
            animator.Play("Cover");
            nuevoEstado = PlayerState.Agachado;
        }
    }

    /// <summary>
    /// Sets horizontal velocity from the smoothed Horizontal axis times velocidad when puedeMover.
    /// When puedeRotar, it mirrors the sprite by localScale.x; input within ±0.1 keeps the current
    /// facing.
    /// </summary>
    protected void Movimiento(bool puedeMover, bool puedeRotar) {

        float dirx = Input.GetAxis("Horizontal");
               

        if (puedeMover) {
            rb2d.velocity = new Vector2(dirx * velocidad, rb2d.velocity.y);
        }
        if (puedeRotar) {
            if (dirx > 0.1f)
            {
                transform.localScale = new Vector3(1, 1, 1);
            }
            else if (dirx < -0.1f)
            {
                transform.localScale = new Vector3(-1, 1, 1);
            }
        }
        
    }

    /// <summary>
    /// Starts a jump from a buffered "jump" entry, then keeps vertical speed at poderDeSalto while
    /// the button is held. With tiempoTotalDeSalto 0.2, holding pushes for about 0.2 s and letting
    /// go earlier ends the rise sooner.
    /// </summary>
    protected void SaltoInicial() {

        if (puedeSaltar && saltosTotales < 1 && inputBuffer.Count > 0 && inputBuffer.Peek() == "jump") {
            saltosTotales++;
            inputBuffer.Dequeue();
            // If jumping is still allowed 0.12 s later, FixJumps flags the counter to reset on the
            // next grounded frame.
            Invoke("FixJumps", 0.12f);
            estaSaltando = true;
            tiempoRestanteDeSalto = tiempoTotalDeSalto;            
        }

        if (Input.GetButton("Jump") && estaSaltando) {
            
            if (tiempoRestanteDeSalto > 0) {
                
                rb2d.velocity = new Vector2(rb2d.velocity.x, poderDeSalto);
                tiempoRestanteDeSalto -= Time.deltaTime;
            }
            else
            {
                estaSaltando = false;
            }
        }

        if (Input.GetButtonUp("Jump"))
        {
            estaSaltando = false;
        }
    }

    void FixJumps() {
        if (puedeSaltar) {
            reiniciarSaltos = true;
        }
        
    }
    /// <summary>
    /// Expiry for buffered requests: it removes the oldest entry, and does nothing if the queue is
    /// already empty.
    /// </summary>
    protected void QuitAction() {
        if (inputBuffer.Count > 0) {
            inputBuffer.Dequeue();
        }        
    }

    /// <summary>
    /// Crouch sizing takes priority. Otherwise Caida gets the falling box and every other state the
    /// default one.
    /// </summary>
    void AdaptarCollider() {
        if (agachado) {
            //Cambiar collider segun estado actual
            bc2d.offset = offset_agachado;
            bc2d.size = size_agachado;
        } else
        {
            if (nuevoEstado == PlayerState.Caida)
            {
                bc2d.offset = offset_cayendo;
                bc2d.size = size_cayendo;
            }
            else {
                bc2d.offset = offset;
                bc2d.size = size;
            }
            
        }

    }

    /// <summary>
    /// Blocked hits with stamina left subtract d from stamina and restart regeneration. Unblocked
    /// hits, or hits on an empty shield, cost exactly 1 health whatever d is. With 100 stamina, two
    /// 50-point blocked hits empty it and the third costs health.
    /// </summary>
    public void TakeDamage(float d) {

        if (usaEscudo && aguanteActual > 0)
        {
            aguanteActual -= d;
            SoundManager.CrearSonido(audioClips[3], transform.position, false);
            if (regenerando)
            {
                StopCoroutine(ultimaRegeneracion);
            }
            ultimaRegeneracion = StartCoroutine(RegenerarAguante());
        }
        else if ((usaEscudo && aguanteActual <= 0) || !usaEscudo) {
            saludActual--;
        }
    }

    /// <summary>
    /// After 3 s without a blocked hit it adds 2 stamina every 0.025 s, about 80 per second.
    /// Because the check comes after each step, the loop runs at least once and can end above
    /// aguanteMax.
    /// </summary>
    IEnumerator RegenerarAguante() {
        regenerando = true;
        yield return new WaitForSeconds(3f);
        do
        {
            aguanteActual += 2;
            yield return new WaitForSeconds(0.025f);
        } while (aguanteActual<=aguanteMax);
        efectoAguante.fillAmount = 1;
        regenerando = false;
    }

    /// <summary>
    /// Sets health to the given value rather than adding it; the Buff pickup passes saludMax for a
    /// full heal.
    /// </summary>
    public void Curar(int curacion) {        
        saludActual = curacion;
    }

    /// <summary>
    /// Health of 0 still counts as alive; at -1 or lower the character respawns at start_position
    /// with full health.
    /// </summary>
    public void CheckIsDead() {
        if (saludActual <= -1) {
            saludActual = saludMax;
            transform.position = start_position;
        }
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        // Buff: full health and quiver, and every object tagged Enemy is revived, which expects
        // each to carry a Characters component.
        if (collision.gameObject.CompareTag("Buff"))
        {
            Curar(saludMax);
            carcajActual = carcajMax;
            var enemigos = GameObject.FindGameObjectsWithTag("Enemy");
            foreach (var item in enemigos)
            {
                item.GetComponent<Characters>().Revivir();
            }
        }

        if (collision.gameObject.CompareTag("Municion"))
        {
            // Each ammo pickup adds 2 arrows with no cap at carcajMax and is destroyed.
            carcajActual += 2;
            Destroy(collision.gameObject);
        }
    }

    void OnTriggerStay2D(Collider2D collision)
    {
        // Checked every physics step while grounded inside a Tutorial trigger. The shield is
        // turned off there because Fire 2 both raises the shield and counts as interacting.
        if (collision.gameObject.CompareTag("Tutorial") && detectaSuelo)
        {
            puedeCubrir = false;            
            if (interactua)
            {
                nuevoEstado = PlayerState.Leyendo;
            }
        }
        
    }

    /// <summary>
    /// Turns to face the given x and enters Rezando. When x equals the current position, facing is
    /// left unchanged.
    /// </summary>
    public void Rezar(float x)
    {
        if (transform.position.x > x)
        {
            transform.localScale = new Vector3(-1, 1, 1);
        }
        if (transform.position.x < x)
        {
            transform.localScale = new Vector3(1, 1, 1);
        }
        animator.Play("T Rezar");
        nuevoEstado = PlayerState.Rezando;
    }

    public void DejarDeRezar()
    {
        animator.Play("Idle");
        nuevoEstado = PlayerState.Quieto;
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.gameObject.CompareTag("Tutorial") || collision.gameObject.CompareTag("Templo"))
        {
            puedeCubrir = true;
            
        }
        
    }

    private void OnDrawGizmosSelected()
    {
        base.OnDrawGizmosSelected();
        if (npc)
        {
            return;
        }
        Gizmos.DrawWireSphere(zonaDeImpacto.position, hitRadius);
        Gizmos.DrawWireSphere(zonaDeImpacto_agachado.position, hitRadius);
    }

    public void Disparar() {
        // The spawn offset is mirrored by facing, with the crouch height when crouched. With
        // recti_x 0.5 and facing left, the arrow appears 0.5 units to the left of the character.
        Vector3 recti_right = agachado ? transform.position + new Vector3(recti_x, recti_y_agachado, 0) : transform.position + new Vector3(recti_x, recti_y, 0) ;        
        Vector3 recti_left = agachado ? transform.position + new Vector3(-recti_x, recti_y_agachado, 0) : transform.position + new Vector3(-recti_x, recti_y, 0);
        Vector3 recti = transform.localScale.x > 0 ? recti_right : recti_left;
        Instantiate(flecha, recti, Quaternion.identity);
        carcajActual--;
    }

    public void Ataque() {

        SoundManager.CrearSonido(audioClips[1], transform.position, true);
        // The hit circle is centred on the crouch point while crouching and the standing point
        // otherwise, with radius hitRadius.
        Transform puntoDeImpacto = agachado ? zonaDeImpacto_agachado : zonaDeImpacto;
        
        // Only Licarion hurts enemies. Any other nombre targets the player layer with a fixed 50
        // damage, which TakeDamage applies to stamina when shielded and as 1 health otherwise.
        if (nombre == Personajes.Licarion)
        {
            Collider2D[] enemigos = Physics2D.OverlapCircleAll(puntoDeImpacto.position, hitRadius, capaDeEnemigos);
            foreach (var item in enemigos)
            {
                // Colliders in capaDeEnemigos still need the Enemy tag. Each hit applies daño and
                // shakes the camera once per target.
                if (item.tag == "Enemy")
                {
                    item.GetComponent<Characters>().ActualizarVida(daño);
                    cmShake.Shake(intensidadAtaque, duracionAtaque);
                }
            }            
        } else {
            Collider2D[] jugadores = Physics2D.OverlapCircleAll(puntoDeImpacto.position, hitRadius, capaDeJugador);
            foreach (var item in jugadores)
            {
                item.GetComponent<Player>().TakeDamage(50f);
                cmShake.Shake(intensidadAtaque, duracionAtaque);
            }
        }
                                
    }

    public void GodEncounter(string godName) {
        switch (godName)
        {
            case "Demeter":
                //Palacio del Olimpo
                favorDemeter += Mathf.Clamp(1, 0, 3);
                saludMax += Mathf.Clamp(3, 0, 9);
                saludActual = saludMax;
                return;            
            case "Atenea":
                favorAtenea+=1;
                return;
            case "Hera":
                favorHera+=1;
                return;
            case "Hermes":
                favorHermes++;
                // Extra Hermes charges are granted only when the new favor level is exactly 1 or
                // 3.
                if (favorHermes == 1 || favorHermes == 3)
                hermesCharge+=1;
                return;
            case "Hestia":
                favorHestia += Mathf.Clamp(1, 0, 3);
                magiaMax += Mathf.Clamp(3, 0, 9);
                magiaActual = magiaMax;
                return;
            default:
                return;
        }        
    }

    /// <summary>
    /// H heals 2, 3 or 4 for Hera favor 1, 2 or 3; with favor 0 or above 3 nothing happens. The
    /// limit is checked before adding, so 9 of 10 plus 4 gives 13.
    /// </summary>
    void HeraHelerMe() {
        if (Input.GetKeyDown(KeyCode.H) && saludActual < saludMax)
        {
            switch (favorHera)
            {
                case 1:
                    saludActual += 2;
                    break;
                case 2:
                    saludActual += 3;
                    break;
                case 3:
                    saludActual += 4;
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// A Jump press grants a Hermes boost while charges remain. Holding keeps vertical speed at
    /// hermesJumpPower for up to hermesJumpTime, and release ends it. This runs alongside
    /// SaltoInicial on the same button.
    /// </summary>
    void HermesJump() {
        if (Input.GetButtonDown("Jump") && favorHermes>0 && hermesCount < hermesCharge)
        {
            hermesCount += 1;
            hermesJump = true;
            hermesJumpCounter = hermesJumpTime;
        }
        if (Input.GetButton("Jump") && hermesJump)
        {
            if (hermesJumpCounter > 0)
            {                
                rb2d.velocity = new Vector2(rb2d.velocity.x, hermesJumpPower);
                hermesJumpCounter -= Time.deltaTime;
            }
            else
            {
                hermesJump = false;
            }
        }
        if (Input.GetButtonUp("Jump"))
        {
            hermesJump = false;
        }

    }
    void HermesFly() {
        // Glide lasts 4 s at Hermes favor 4 and 2 s otherwise.
        flyMaxTime = favorHermes == 4 ? 4f : 2f;

        // With favor 2 or more, holding Left Shift sets gravity to 0 and sinks at a steady 2 units
        // per second. After the time limit canfly is cleared and gravity becomes 3. Without the
        // glide, gravity is set back to 4 every frame.
        if (Input.GetKey(KeyCode.LeftShift) && canfly){

            if (favorHermes >= 2)
            {
                rb2d.gravityScale = 0f;
                rb2d.velocity = new Vector2(rb2d.velocity.x, -2f);

                if (flyCurrentTime < flyMaxTime)
                {
                    flyCurrentTime += Time.deltaTime;
                }
                else if (flyCurrentTime >= flyMaxTime)
                {
                    canfly = false;
                    rb2d.gravityScale = 3f;
                }
            }
        }
        else
        {
            rb2d.gravityScale = 4f;
        }

        // Releasing Shift ends the glide until puedeSaltar is true again and Update restores
        // canfly.
        if (Input.GetKeyUp(KeyCode.LeftShift))
        {
            canfly = false;
        }

    }    

    public void Refresh() {
        if (nombre == Personajes.Licarion) {
            // Only Licarion carries the Player tag, so lookups by tag find just that character.
            this.gameObject.tag = "Player";
        }
        else
        {
            this.gameObject.tag = "Untagged";
        }
        // The object name always follows nombre, so other code can find the character by name.
        this.gameObject.name = nombre.ToString();
        // The sprites array is indexed by the Personajes enum value, so its order must match the enum.
        sr.sprite = sprites[(int)nombre];
    }

    
}
