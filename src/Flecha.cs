/*
 * Arrow projectile launched along the player's x scale. Hitting an Enemy applies dañoDeFlecha
 * through ActualizarVida and removes the arrow. On Ground, an arrow in its first 0.1 s is removed
 * at once, while a later one stops and stays for 2 s. Leaving the camera's view also removes it.
 */
using System.Collections;
using UnityEngine;

public class Flecha : MonoBehaviour
{
    [SerializeField] private int dañoDeFlecha;
    [SerializeField] private float velocidad;

    private bool clavar;
    private Rigidbody2D rb2d;
    private Player player;
    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
        rb2d = GetComponent<Rigidbody2D>();
        // Speed is multiplied by the player's x scale, so a scale of -1 sends the arrow the other
        // way and a scale of 2 would double its speed.
        rb2d.velocity = new Vector3(velocidad * player.transform.localScale.x, 0, 0);
        if (player.transform.localScale.x < 0f)
        {
            transform.localScale = new Vector3(-1, 1, 1);
        }
        clavar = false;
        StartCoroutine(Clavar());
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.gameObject.tag == "Ground") 
        {
            // clavar stays false for the first 0.1 s, so ground touched right at spawn removes the
            // arrow instead of leaving it stuck.
            if (clavar)
            {
                StartCoroutine(Destruir());
            }
            else
            {
                Destroy(gameObject);
            }
        }
        if (collision.gameObject.tag == "Enemy")
        {
            Characters enemigo = collision.GetComponent<Characters>();
            enemigo.ActualizarVida(dañoDeFlecha);

            // Only an enemy still in its starting state is provoked. One already in another state
            // just takes the damage.
            if (enemigo.estado == enemigo.estadoInicial)
            {
                enemigo.Provocar();
            }

            Destroy(gameObject);
        }
    }

    private void OnBecameInvisible()
    {
        Destroy(gameObject);
    }

    IEnumerator Destruir()
    {
        // Zeroing velocity holds the arrow where it hit for the 2 seconds before removal.
        rb2d.velocity = new Vector3(0, 0, 0);
        yield return new WaitForSeconds(2);
        Destroy(gameObject);
    }

    IEnumerator Clavar()
    {
        yield return new WaitForSeconds(0.1f);
        clavar = true;
    }

}
