/*
 * Runs one 2D character: the dialogue bubble, cutscene movement, patrolling NPCs and hostile
 * enemies. Start loads the animator controller by enum name. For npc and hostil characters it also
 * fixes the patrol endpoints and records the speed, position, scale and state that Regresar and
 * Revivir later restore. Each Update does one of two things. During a cutscene it only follows the
 * public mover field and lets Jump finish the dialogue text. Otherwise it checks the ground, runs
 * the NPC jump, patrols, and for enemies steps a state machine fed by overlap boxes. FixedUpdate
 * raycasts set saltoBajo and debeVolver, which the movement methods read on later frames.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// A single component serves every kind of character; the npc and hostil flags decide how far Start
/// and Update go before returning.
/// </summary>
public class Characters : MonoBehaviour
{
    //Los personajes del juego
    public enum Personajes 
    {
        /// <summary>
        /// The order of these values matters because (int)nombre indexes gm.nombres.lista, and each
        /// name is also the file name loaded from Resources/Controllers.
        /// </summary>
        Licarion, Aclemon, Dimias, 
        Jeromedes, Persefone, Hades, 
        Demeter, Atenea, Hermes,
        Hestia, Apolo, Afrodita, 
        Ares, Poseidon, Artemisa, 
        Hefesto, Hera, Zeus, Caronte, 
        Orfeo, Aldeano, Aldeana, Ciudadano, 
        Ciudadana, Mercader, Nemesis
    };
    //Los estados del personaje
    public enum Estados 
    { 
        /// <summary>
        /// Quieto is set by Esperar during a patrol pause and Muerto when life reaches zero;
        /// whatever value estado has at Start becomes the enemy's resting state.
        /// </summary>
        Quieto, Deambulando,
        Persiguiendo, Atacando,
        Regresando, Muerto
    };
    //Ubicacion del personaje
    public enum Mover 
    { 
        /// <summary>
        /// Only read while enCinematica is true; Ninguno calls Frenar, so horizontal motion stops.
        /// </summary>
        Derecha,
        Izquierda,
        Ninguno
    };
    //El componente que da movimiento horizonal al personaje
    [Header("Velocidad de Movimiento Basico")]
    [Range(1f,20f)]
    [SerializeField] protected float velocidad = 1f;
    [HideInInspector] public Mover mover;

    [Header("ID del Nombre")]
    [SerializeField] protected Personajes nombre;
    [Header("Skins")]
    [SerializeField] protected SpriteRenderer sr;
    [SerializeField] protected Sprite[] sprites;

    [Header("Tipo de personaje")]
    [SerializeField] private bool hostil;   
    [SerializeField] protected bool npc;

    /// <summary>
    /// For hostile characters the starting value is copied into estadoInicial, and the Update
    /// branch for that state acts as idle.
    /// </summary>
    [ConditionalHide("npc", true)] public Estados estado;
    [ConditionalHide("npc", true)] [SerializeField] private bool patrulla;

    [Header("Movimiento de patrulla")]
    [ConditionalHide("patrulla", true)] [SerializeField] private float distanciaDerecha;
    [ConditionalHide("patrulla", true)] [SerializeField] private float distanciaIzquierda;
    /// <summary>
    /// When true the character reverses at an endpoint at once; otherwise it stands still for
    /// tiempoDeEspera seconds through Esperar.
    /// </summary>
    [ConditionalHide("patrulla", true)] [SerializeField] private bool giroInstantaneo;
    [ConditionalHide("patrulla", true)] [SerializeField] private float tiempoDeEspera;
    private Vector3 destinoDerecho, destinoIzquierdo;
    /// <summary>
    /// irHaciaDerecha starts false, so a patrol heads left first; esperando stays true while
    /// Esperar is running.
    /// </summary>
    private bool   irHaciaDerecha, esperando;
    private Coroutine ultimaEspera;

    [Header("Interfaz de personaje")]
    [SerializeField] private GameObject globoDeDialogo;
    [SerializeField] private GameObject dialogo, locutor;
    /// <summary>
    /// Its x scale is copied from the character's x scale on every cutscene frame.
    /// </summary>
    [SerializeField] protected GameObject canvasDelDialogo;
    /// <summary>
    /// enCinematica makes Update skip ground checks and AI; hablando is true only while text is
    /// still being typed.
    /// </summary>
    [HideInInspector] public bool enCinematica, hablando;
    /// <summary>
    /// Stores the dialogue index so CompletarDialogo can write the whole line later.
    /// </summary>
    int indiceGlobal;
    Coroutine ultimoDialogo;

    //Clips de sonido para el personaje
    [Header("Sonidos")]
    [SerializeField] protected Sonido[] audioClips;
    [Header("Luz Propia")]
    [ConditionalHide("npc", true)] [SerializeField] private GameObject luzPropia;

    [Header("Efecto Shake")]
    [SerializeField] protected float intensidadAtaque;
    [SerializeField] protected float duracionAtaque;
    [Header("Deteccion de Terreno")]
    [ConditionalHide("npc", true)] [SerializeField] protected LayerMask capaDeTerreno;
    /// <summary>
    /// The four detectors are ray origins. The three jump rays multiply their vectors by
    /// localScale.x (plus or minus 1), so they point the way the character faces. Their length is
    /// the vector's x, so that x should be positive. For example, finSaltoB (1, 0) while facing
    /// left casts toward (-1, 0) for 1 unit.
    /// </summary>
    [ConditionalHide("npc", true)] [SerializeField] private Transform detectorSuelo;
    [ConditionalHide("npc", true)] [SerializeField] private Transform detectorSaltoB;
    [ConditionalHide("npc", true)] [SerializeField] private Transform detectorSaltoM;
    [ConditionalHide("npc", true)] [SerializeField] private Transform detectorSueloA;
    [ConditionalHide("npc", true)] [SerializeField] private Vector3 finDetectorSuelo;
    [ConditionalHide("npc", true)] [SerializeField] private Vector3 finSaltoB;
    [ConditionalHide("npc", true)] [SerializeField] private Vector3 finSaltoM;
    [ConditionalHide("npc", true)] [SerializeField] private Vector3 finSaltoA;
    [ConditionalHide("npc", true)] [SerializeField] private float delaySalto;
    [ConditionalHide("npc", true)] [SerializeField] private float fuerzaMenor;
    [ConditionalHide("npc", true)] [SerializeField] private float fuerzaMayor;
    [SerializeField] protected Transform pies;
    /// <summary>
    /// Passed to OverlapBox as the full box size, not half extents, so the default gives a box 0.42
    /// wide and 0.25 tall centred on pies.
    /// </summary>
    [SerializeField] protected Vector2 radioDePies = new Vector2(0.42f, 0.25f);
    protected bool detectaSuelo;
    /// <summary>
    /// saltoBajo means a low obstacle is ahead that can be hopped; debeVolver means the way ahead
    /// is blocked high up or has no ground.
    /// </summary>
    private bool saltoBajo, saltoAlto, debeVolver;

    [Header("Control del salto")]
    [ConditionalHide("npc", true)] [SerializeField] private float tiempoSaltoTotal;
    [ConditionalHide("npc", true)] [SerializeField] private float impulso;
    [ConditionalHide("npc", true)] [SerializeField] private float tiempoDePulsacion;
    [ConditionalHide("npc", true)] bool botonVirtual;
    [ConditionalHide("npc", true)] bool enSalto;
    [ConditionalHide("npc", true)] float tiempoSaltoActual;
    

    [Header("Variables del Enemigo")]
    [ConditionalHide("hostil", true)] [SerializeField] private float multiplicador;
    /// <summary>
    /// All four are box sizes centred on the character. areaDeAggro starts a chase and
    /// areaDeDeteccion starts an attack. An attack ends only once the player leaves
    /// areaDeNoDecteccion, and a chase ends once the player leaves areaDePersecucion.
    /// </summary>
    [ConditionalHide("hostil", true)] [SerializeField] private Vector2 areaDeDeteccion;
    [ConditionalHide("hostil", true)] [SerializeField] private Vector2 areaDeNoDecteccion;
    [ConditionalHide("hostil", true)] [SerializeField] private Vector2 areaDeAggro;
    [ConditionalHide("hostil", true)] [SerializeField] private Vector2 areaDePersecucion;
    [ConditionalHide("hostil", true)] [SerializeField] protected LayerMask capaDeJugador;
    /// <summary>
    /// nivelDeBarra jumps to the new life fraction at once, while effectoDeBarra shrinks toward it
    /// at velocidadDelEfecto scale units per second.
    /// </summary>
    [ConditionalHide("hostil", true)] [SerializeField] private GameObject barraDeSalud;
    [ConditionalHide("hostil", true)] [SerializeField] private GameObject nivelDeBarra;
    [ConditionalHide("hostil", true)] [SerializeField] private GameObject effectoDeBarra;
    [ConditionalHide("hostil", true)] [SerializeField] private int vidaMaxima = 120;
    /// <summary>
    /// Starts at its serialized value; at zero or below the enemy is treated as dead from its first
    /// Update, and Revivir refills it to vidaMaxima.
    /// </summary>
    [ConditionalHide("hostil", true)] [SerializeField] private int vidaActual;
    [ConditionalHide("hostil", true)] [SerializeField] private float velocidadDelEfecto;
    [ConditionalHide("hostil", true)] [SerializeField] private float delay;
    Coroutine ultimaBarra;
    /// <summary>
    /// All of these are recomputed every hostile Update before the state machine reads them.
    /// </summary>
    bool veJugador, alcanzaJugador, noAlcanzaJugador, perdioJugador, jugadorEnLaDerecha, destinoEnLaDerecha;
    float velocidadInicial;
    [HideInInspector] public Estados estadoInicial;
    /// <summary>
    /// Snapshots taken in Start; Regresar and Revivir put the enemy back to them.
    /// </summary>
    Vector3 posicionInicial, orientacionInicial;
    
    //Elementos del Personaje
    protected Rigidbody2D rb2d;
    protected Animator animator;
    
    //Script del Efecto de temblor
    protected CinemachineShake cmShake;
    //Para encontrar parametros DesdeJugador
    private GameMaster gm;
    private Player player;
    private GameObject gameObject_Player;

    //Configuraciones Iniciales del Personaje
    protected void Start()
    {
        //Guardamos los componentes bases del personaje
        rb2d = GetComponent<Rigidbody2D>();
        animator = GetComponent<Animator>();
        //Setiamos su animator con el elegido
        animator.runtimeAnimatorController = Resources.Load("Controllers/" + nombre) as RuntimeAnimatorController;
        //Encender o apagar las animaciones de NPC
        animator.SetBool("IsNPC", npc);
        
        //Elementos de seguridad del componente del temblor
        cmShake = GameObject.Find("CM vcam1").GetComponent<CinemachineShake>();

        //Desactivamos la barra de salud
        if (barraDeSalud != null) { barraDeSalud.SetActive(false); }
        //Todos los personajes arrancan sin hablar
        hablando = false;
        // Every character hides its bubble here, so globoDeDialogo must be assigned even on
        // characters that never speak.
        NoHablar();

        //Validamos si seteamos como NPC
        if (!npc) { return; }

        // NPCs pass through the player; this needs an object tagged Player, and both it and this
        // character need a BoxCollider2D.
        gameObject_Player = GameObject.FindGameObjectWithTag("Player");
        Physics2D.IgnoreCollision(GetComponent<BoxCollider2D>(), gameObject_Player.GetComponent<BoxCollider2D>());

        //Luz propia apagada al arrancar
        luzPropia.SetActive(false);
        
        if (patrulla)
        {
            destinoDerecho = new Vector3(transform.position.x + distanciaDerecha, transform.position.y, transform.position.z);
            destinoIzquierdo = new Vector3(transform.position.x - distanciaIzquierda, transform.position.y, transform.position.z);
        }
        if (!hostil) { return; }

        // Later checks can tell enemies apart by tag; the tag becomes EnemyDead once life runs
        // out.
        gameObject.tag = "Enemy";
        gameObject.layer = 8;
        
        // Only hostile characters take these snapshots, so Regresar and Revivir rely on Start
        // having reached this point.
        player = gameObject_Player.GetComponent<Player>();
        velocidadInicial = velocidad;
        posicionInicial = transform.position;
        orientacionInicial = transform.localScale;
        estadoInicial = estado;
    }

    private void SaltoBajo()
    {
        rb2d.AddForce(new Vector3(0, fuerzaMenor), ForceMode2D.Impulse);
    }
    private void SaltoAlto()
    {
        if (saltoAlto)
        {
            rb2d.AddForce(new Vector3(0, fuerzaMayor), ForceMode2D.Impulse);
        }
    }
    private void Detenerse()
    {
        if (debeVolver)
        {
            print("TIENE QUE FRENAR");
        }
    }

    //Configuraciones del Update
    protected void Update()
    {
        //Los componentes de dialogos
        if (enCinematica)
        {
            canvasDelDialogo.transform.localScale = new Vector3(transform.localScale.x, 1f, 1f);
            // Jump only finishes the text while it is still typing; once typing ends it has no
            // effect here.
            if (Input.GetButtonDown("Jump") && hablando)
            {
                CompletarDialogo();
            }
            if (mover ==  Mover.Derecha)
            {
                MoverDerecha();
            }
            else if (mover == Mover.Izquierda)
            {
                MoverIzquierda();
            }
            else if (mover == Mover.Ninguno)
            {
                Frenar();
            }
            // Returning here skips the ground check, jumping and all AI for the whole cutscene.
            return;
        }
        // The ground flag is shared with ControlSaltoNPC and with the jump checks in MoverDerecha
        // and MoverIzquierda.
        detectaSuelo = Physics2D.OverlapBox(pies.position, radioDePies, 0, capaDeTerreno);
        ControlSaltoNPC();
        if (!npc) { return; }
        // Esperar switches estado to Quieto during a pause, so Deambular is not called again until
        // the pause ends.
        if (estado == Estados.Deambulando) { Deambular(); }
        if (debeVolver) { Invoke("Detenerse", 0.1f); }
        if (!hostil) { return; }
        // The bar scale is refreshed every frame, so effectoDeBarra keeps easing toward the
        // current life.
        ActualizarBarra();
        // This block runs on every frame while life is at or below zero. Muerto matches none of
        // the branches below unless it was the starting state, so the enemy stops acting.
        if (vidaActual <= 0)
        {
            Frenar();
            animator.Play("Cover");
            gameObject.tag = "EnemyDead";
            estado = Estados.Muerto;
        }
        
        veJugador           = Physics2D.OverlapBox(transform.position, areaDeAggro, 0, capaDeJugador);
        alcanzaJugador      = Physics2D.OverlapBox(transform.position, areaDeDeteccion, 0, capaDeJugador);
        noAlcanzaJugador    = !Physics2D.OverlapBox(transform.position, areaDeNoDecteccion, 0, capaDeJugador);
        perdioJugador       = !Physics2D.OverlapBox(transform.position, areaDePersecucion, 0, capaDeJugador);
        // Ties count as right: equal x values make both flags true.
        jugadorEnLaDerecha  = player.transform.position.x >= transform.position.x;
        destinoEnLaDerecha  = posicionInicial.x >= transform.position.x; 
        // In the resting state speed is reset each frame. A chase starts only if the player stands
        // on ground inside areaDeAggro.
        if (estado == estadoInicial)
        {
            velocidad = velocidadInicial;
            if (veJugador && player.detectaSuelo)
            {
                Provocar();
            }
        }
        else if (estado == Estados.Persiguiendo)
        {
            Perseguir();
            // Both checks run on the same frame; the lost-player check comes second, so if both
            // are true the enemy ends up Regresando.
            if (alcanzaJugador)
            {
                Frenar();
                animator.Play("Ataque Enemigo 1");
                estado = Estados.Atacando;
            }
            if (perdioJugador)
            {
                Frenar();
                estado = Estados.Regresando;
                return;
            }
            
        }
        else if (estado == Estados.Atacando)
        {
            Atacando();
            // The enemy leaves the attack only at the animation state Transicion Enemigo 2, so a
            // swing in progress is not cut off.
            if (noAlcanzaJugador && animator.GetCurrentAnimatorStateInfo(0).IsName("Transicion Enemigo 2"))
            {
                animator.Play("Idle");
                estado = Estados.Persiguiendo;
                return;
            }
        }
        else if (estado == Estados.Regresando)
        {
            Regresar();
            // This goes straight to Persiguiendo without calling Provocar, so speed is not
            // multiplied a second time.
            if (veJugador)
            {
                estado = Estados.Persiguiendo;
            }
        }
    }

    private void FixedUpdate()
    {
        if (!npc) { return; }
        // The ground ray does not flip with facing, and its length is the absolute y of
        // finDetectorSuelo.
        RaycastHit2D sueloFrente    = Physics2D.Raycast(detectorSuelo.position, finDetectorSuelo,   Mathf.Abs(finDetectorSuelo.y),   capaDeTerreno);
        RaycastHit2D saltoBajoFrente   = Physics2D.Raycast(detectorSaltoB.position, finSaltoB * transform.localScale.x, finSaltoB.x, capaDeTerreno);
        RaycastHit2D saltoMedioFrente  = Physics2D.Raycast(detectorSaltoM.position, finSaltoM * transform.localScale.x, finSaltoM.x, capaDeTerreno);
        RaycastHit2D sueloSalto  = Physics2D.Raycast(detectorSueloA.position, finSaltoA * transform.localScale.x, finSaltoA.x, capaDeTerreno);
        // Hop only when the low ray hits while the middle ray and the upper ray are both clear.
        saltoBajo   = saltoBajoFrente && !saltoMedioFrente && !sueloSalto;
        // Because && binds tighter than ||, this reads (middle ray hits and upper ray hits) or no
        // ground ahead; for example, an edge with nothing below sets it even with no wall.
        debeVolver  = saltoMedioFrente && sueloSalto || !sueloFrente;
    }

    /// <summary>
    /// Holds the virtual jump button for tiempoDePulsacion seconds and then releases it.
    /// </summary>
    IEnumerator Saltar()
    {
        botonVirtual = true;
        yield return new WaitForSeconds(tiempoDePulsacion);
        botonVirtual = false;
    }
    //Controlador de salto
    private void ControlSaltoNPC()
    {
        
        //Inicio del salto
        if (detectaSuelo && botonVirtual)
        {
            enSalto = true;
            tiempoSaltoActual = tiempoSaltoTotal;
        }
        //Llego al maximo del salto
        if (botonVirtual && enSalto)
        {
            if (tiempoSaltoActual > 0)
            {
                rb2d.velocity = new Vector2(rb2d.velocity.x, impulso);
                tiempoSaltoActual -= Time.deltaTime;
            }
            else
            {
                enSalto = false;
            }
        }
        //Fin del salto
        if (!botonVirtual)
        {
            enSalto = false;
        }
    }

    /// <summary>
    /// Stopping the pause coroutine keeps Esperar from later setting estado back to Deambulando in
    /// the middle of a chase. Each call multiplies velocidad again.
    /// </summary>
    public void Provocar()
    {
        if (esperando)
        {
            StopCoroutine(ultimaEspera);
        }
        velocidad *= multiplicador;
        estado = Estados.Persiguiendo;
    }
    /// <summary>
    /// At an endpoint the character either turns at once or starts Esperar with the opposite
    /// direction. Esperar sets Quieto on its first step, so only one pause is started per endpoint.
    /// </summary>
    void Deambular()
    {
        if (irHaciaDerecha)
        {
            if (transform.position.x < destinoDerecho.x)
            {
                MoverDerecha();
            }
            else
            {
                if (!giroInstantaneo)
                {
                    ultimaEspera = StartCoroutine(Esperar(tiempoDeEspera, false));
                }
                else
                {
                    irHaciaDerecha = false;
                }
            }
        }
        else
        {
            if (transform.position.x > destinoIzquierdo.x)
            {
                MoverIzquierda();
            }
            else
            {
                if (!giroInstantaneo)
                {
                    ultimaEspera = StartCoroutine(Esperar(tiempoDeEspera, true));
                }
                else
                {
                    irHaciaDerecha = true;
                }
            }
        }
    }
    /// <summary>
    /// The move call turns the enemy toward the player first; Frenar then cancels the horizontal
    /// speed at a wall or ledge, so the enemy stops facing the player.
    /// </summary>
    void Perseguir()
    {
        if (jugadorEnLaDerecha)
        {
            MoverDerecha();
        }
        else if (!jugadorEnLaDerecha)
        {
            MoverIzquierda();
        }
        if (debeVolver)
        {
            Frenar();
        }
    }
    /// <summary>
    /// The direction is re-evaluated every frame from destinoEnLaDerecha and snaps within 0.1 of
    /// home. For example, with home at x=5 and the enemy at 3, it moves right and, once x &gt;=
    /// 4.9, is placed at 5 with its scale, speed and state restored.
    /// </summary>
    void Regresar()
    {
        if (destinoEnLaDerecha)
        {
            MoverDerecha();
            if (transform.position.x >= (posicionInicial.x - 0.1f))
            {
                Frenar();
                transform.position = posicionInicial;
                transform.localScale = orientacionInicial;
                velocidad = velocidadInicial;
                estado = estadoInicial;
            }
        }
        else
        {
            MoverIzquierda();
            if (transform.position.x <= (posicionInicial.x + 0.1f))
            {
                Frenar();
                transform.position = posicionInicial;
                transform.localScale = orientacionInicial;
                velocidad = velocidadInicial;
                estado = estadoInicial;
            }
        }
    }
    /// <summary>
    /// The enemy only turns toward the player while in the transition state, so it cannot spin in
    /// the middle of an attack.
    /// </summary>
    void Atacando()
    {
        if (animator.GetCurrentAnimatorStateInfo(0).IsName("Transicion Enemigo 2"))
        {
            if (jugadorEnLaDerecha)
            {
                transform.localScale = new Vector3(1f, 1f, 1f);
            }
            else
            {
                transform.localScale = new Vector3(-1f, 1f, 1f);
            }
        }
    }
    /// <summary>
    /// Keeps the current vertical speed. The sprite flips only when the new x speed exceeds 0.1. A
    /// hop is started whenever saltoBajo and ground are both true.
    /// </summary>
    void MoverDerecha()
    {
        rb2d.velocity   = new Vector2(velocidad,   rb2d.velocity.y);
        animator.SetFloat("Speed X", Mathf.Abs(rb2d.velocity.x));
        if (rb2d.velocity.x > 0.1f)
        {
            transform.localScale = new Vector3(1f, 1f, 1f);
        }
        if (saltoBajo && detectaSuelo)
        {
            StartCoroutine(Saltar());    
        }
    }
    void MoverIzquierda()
    {
        rb2d.velocity   = new Vector2(-velocidad,   rb2d.velocity.y);
        animator.SetFloat("Speed X", Mathf.Abs(rb2d.velocity.x));
        if (rb2d.velocity.x < -0.1f)
        {
            transform.localScale = new Vector3(-1f, 1f, 1f);
        }
        if (saltoBajo && detectaSuelo)
        {
            StartCoroutine(Saltar());
        }
    }
    /// <summary>
    /// Clears only x speed, so a fall or jump in progress continues.
    /// </summary>
    void Frenar()
    {
        rb2d.velocity   = new Vector2(0f,   rb2d.velocity.y);
        animator.SetFloat("Speed X", Mathf.Abs(rb2d.velocity.x));
    }
    /// <summary>
    /// Sets the next direction before waiting, so Deambular heads the new way as soon as estado
    /// returns to Deambulando.
    /// </summary>
    IEnumerator Esperar(float segundos, bool haciaDerecha)
    {
        esperando = true;
        estado = Estados.Quieto;
        Frenar();
        irHaciaDerecha = haciaDerecha;
        yield return new WaitForSeconds(segundos);
        estado = Estados.Deambulando;
        esperando = false;
    }

    /// <summary>
    /// Integer division runs before the float conversion. For example, life 90 of 120 gives
    /// 9000/120 = 75, which becomes scale 0.75. Life -10 gives -8, which is clamped to 0.
    /// </summary>
    private void ActualizarBarra()
    {
        float porcentajeDeBarra = vidaActual * 100 / vidaMaxima;
        if(porcentajeDeBarra < 0) { porcentajeDeBarra = 0; }
        Vector3 nuevaEscala = new Vector3(porcentajeDeBarra / 100, nivelDeBarra.transform.localScale.y, nivelDeBarra.transform.localScale.z);
        nivelDeBarra.transform.localScale = nuevaEscala;
        effectoDeBarra.transform.localScale = Vector3.MoveTowards(effectoDeBarra.transform.localScale, nuevaEscala, velocidadDelEfecto * Time.deltaTime);

    }

    /// <summary>
    /// Hits are ignored once life is at or below zero. Restarting the coroutine keeps the bar
    /// visible for delay seconds after the latest hit, and the killing hit hides the bar
    /// immediately.
    /// </summary>
    public void ActualizarVida(int daño)
    {
        if(vidaActual <= 0) { return; }
        vidaActual -= daño;
        SoundManager.CrearSonido(audioClips[0], transform.position, true);
        if (ultimaBarra != null) { StopCoroutine(ultimaBarra); }
        if (vidaActual > 0)
        {
            ultimaBarra = StartCoroutine(MostrarBarra(delay));
        }
        else
        {
            barraDeSalud.SetActive(false);
        }
    }
    /// <summary>
    /// velocidad is not reset here; the next Update restores it because estado equals estadoInicial
    /// again.
    /// </summary>
    public void Revivir()
    {
        animator.Play("Idle");
        vidaActual = vidaMaxima;
        transform.position = posicionInicial;
        transform.localScale = orientacionInicial;
        estado = estadoInicial;
    }

    public IEnumerator MostrarBarra(float time)
    {
        barraDeSalud.SetActive(true);
        yield return new WaitForSeconds(time);
        barraDeSalud.SetActive(false);
    }

    /// <summary>
    /// Looks up Game Master on every call. It clears the text, shows the bubble and sets the
    /// speaker from nombre. With a dialogue speed of 0 the full line appears at once and hablando
    /// ends immediately; otherwise the text is typed one character per that many seconds.
    /// </summary>
    public void Hablar(int indiceDelDialogo)
    {
        gm = GameObject.Find("Game Master").GetComponent<GameMaster>();
        indiceGlobal = indiceDelDialogo;
        hablando = true;
        string frase = gm.dialogos.lista[indiceDelDialogo].textoDelDialogo;

        dialogo.GetComponent<TextMeshProUGUI>().text = "";
        globoDeDialogo.SetActive(true);
        locutor.GetComponent<TextMeshProUGUI>().text = gm.nombres.lista[(int)nombre].nombre; 
        if(gm.velocidadDeDialogos == 0)
        {
            dialogo.GetComponent<TextMeshProUGUI>().text = gm.dialogos.lista[indiceGlobal].textoDelDialogo;
            hablando = false;
            return;
        }
        ultimoDialogo = StartCoroutine(Escribir(gm.velocidadDeDialogos, frase));
    }
    public void NoHablar()
    {
        globoDeDialogo.SetActive(false);
    }
    /// <summary>
    /// Appends one character per wait, so a line of n characters takes about n times segundos;
    /// hablando turns false only after the last character.
    /// </summary>
    IEnumerator Escribir(float segundos, string frase)
    {
        foreach(char c in frase.ToCharArray())
        {
            dialogo.GetComponent<TextMeshProUGUI>().text += c;
            yield return new WaitForSeconds(segundos);
        }
        hablando = false;
    }
    /// <summary>
    /// Reached from Update only while hablando is true, which happens only after Hablar has started
    /// the typing coroutine, so ultimoDialogo is set.
    /// </summary>
    void CompletarDialogo()
    {
        gm = GameObject.Find("Game Master").GetComponent<GameMaster>();
        StopCoroutine(ultimoDialogo);
        dialogo.GetComponent<TextMeshProUGUI>().text = gm.dialogos.lista[indiceGlobal].textoDelDialogo;
        hablando = false;
    }
    
    /// <summary>
    /// The patrol markers are drawn around the current position, not the endpoints fixed at Start.
    /// The rays and boxes match the ones used by FixedUpdate and Update.
    /// </summary>
    protected void OnDrawGizmosSelected()
    {
        if (estado == Estados.Deambulando)
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawWireSphere (new Vector3(transform.position.x + distanciaDerecha, transform.position.y), 0.25f);
            Gizmos.DrawWireSphere (new Vector3(transform.position.x - distanciaIzquierda, transform.position.y), 0.25f);
        }

        Gizmos.color = Color.white;
        Gizmos.DrawWireCube(pies.position, radioDePies);
        if (hostil)
        {
            Gizmos.color = Color.magenta;
            Gizmos.DrawRay(detectorSuelo.position, finDetectorSuelo);
            Gizmos.DrawRay(detectorSaltoB.position, finSaltoB * transform.localScale.x);
            Gizmos.DrawRay(detectorSaltoM.position, finSaltoM * transform.localScale.x);
            Gizmos.DrawRay(detectorSueloA.position, finSaltoA * transform.localScale.x);
            
            Gizmos.color = Color.red;
            Gizmos.DrawWireCube(transform.position, areaDeDeteccion);
            Gizmos.color = Color.magenta;
            Gizmos.DrawWireCube(transform.position, areaDeNoDecteccion);
            Gizmos.color = Color.yellow;
            Gizmos.DrawWireCube(transform.position, areaDeAggro);
            Gizmos.color = Color.green;
            Gizmos.DrawWireCube(transform.position, areaDePersecucion);
            
        }
        else if (npc)
        {
            Gizmos.color = Color.magenta;
            Gizmos.DrawRay(detectorSuelo.position, finDetectorSuelo);
            Gizmos.DrawRay(detectorSaltoB.position, finSaltoB * transform.localScale.x);
            Gizmos.DrawRay(detectorSaltoM.position, finSaltoM * transform.localScale.x);
            Gizmos.DrawRay(detectorSueloA.position, finSaltoA * transform.localScale.x);
        }
        
    }
}
