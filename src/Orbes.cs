/*
 * Plays an orb's animations from the player's health or magic, chosen by tipo, against the
 * threshold valorRequerido. Each frame reads the current value. Above the threshold, it plays
 * Generar from StandBy or Restablecer from Disminuir. At or below the threshold, it plays
 * Disminuir from Reposo. Any other state is left to run.
 */
using UnityEngine;

public class Orbes : MonoBehaviour
{
    [SerializeField] Tipo tipo;
    [SerializeField] private int valorRequerido;

    public enum Tipo { Vida, Magia, }

    private int valorDeReferencia;
    private Animator animator;
    private Player player;


    // Start is called before the first frame update
    void Start()
    {
        animator = GetComponent<Animator>();
        // Find looks for an object named exactly "Licarion". If there is none it returns null and
        // GetComponent throws.
        player = GameObject.Find("Licarion").GetComponent<Player>();

        if (tipo == Tipo.Vida)
        {
            valorDeReferencia = player.saludActual;
        }
        else
        {
            valorDeReferencia = player.magiaActual;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (tipo == Tipo.Vida)
        {
            valorDeReferencia = player.saludActual;
        }
        else
        {
            valorDeReferencia = player.magiaActual;
        }

        // Strictly greater: with valorRequerido 2, a value of 3 shows the orb and a value of 2
        // shrinks it. Checking the current state first means each animation is started once per
        // change rather than restarted every frame.
        if (valorDeReferencia > valorRequerido)
        {
            if (animator.GetCurrentAnimatorStateInfo(0).IsName("StandBy"))
            {
                animator.Play("Generar");
            }
            else if(animator.GetCurrentAnimatorStateInfo(0).IsName("Disminuir"))
            {
                animator.Play("Restablecer");
            }
        }
        else if (valorDeReferencia <= valorRequerido)
        {
            if (animator.GetCurrentAnimatorStateInfo(0).IsName("Reposo"))
            {
                animator.Play("Disminuir");
            }
        }
    }
}
