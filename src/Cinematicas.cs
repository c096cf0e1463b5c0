/*
 * Runs scripted dialogue scenes between the player and one other character while the player stands
 * inside this object's 2D trigger. The trigger callbacks set puedeHablar. Update then starts the
 * coroutine named in tituloDeCinematica, either at once or on a key press when interactuable is
 * set. Each scene clears repetir so Update stops starting it, and locks both actors with
 * enCinematica. It then steps through numbered lines, each shown until the speaker's hablando
 * turns false and held until Jump is pressed, and unlocks the actors at the end. Only Cinematica_1
 * sets repetir back, so only it can replay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Cinematicas : MonoBehaviour
{
    /// <summary>
    /// Index 0 must carry a Player and index 1 a Characters component, since both scenes read them
    /// in that order.
    /// </summary>
    [SerializeField] GameObject[] actores;
    /// <summary>
    /// Must match a coroutine method name exactly, because it is handed to StartCoroutine as a
    /// string.
    /// </summary>
    [SerializeField] private string tituloDeCinematica;
    /// <summary>
    /// When false, a scene starts on the first frame the player is inside the trigger, with no key
    /// press.
    /// </summary>
    [SerializeField] bool interactuable;
    bool accion;
    /// <summary>
    /// Gate that keeps Update from starting another copy of a scene while one runs or after a
    /// one-shot scene has finished.
    /// </summary>
    bool repetir;
    bool puedeHablar;

    // Start is called before the first frame update
    void Start()
    {
        // Without this, repetir would start false and no scene could ever begin.
        repetir = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (!puedeHablar)
        {
            return;
        }

        // With interactuable false, accion is true on every frame the player is inside.
        accion = interactuable ? (Input.GetKeyDown(KeyCode.E) || Input.GetKeyDown(KeyCode.Joystick1Button5)) : true;
        if (accion && repetir)
        {
            // The coroutine clears repetir before its first yield, which runs inside this call, so
            // the next frame does not start a second copy.
            StartCoroutine(tituloDeCinematica);
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Only an object tagged Player opens the chance to start a scene. Leaving the trigger
        // closes it again but does not stop a scene already running.
        if (collision.gameObject.tag == "Player")
        {
            puedeHablar = true;
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Player")
        {
            puedeHablar = false;
        }
    }

    IEnumerator Cinematica_0() {
        repetir = false;

        Player jugador = actores[0].GetComponent<Player>();
        Characters aldeano = actores[1].GetComponent<Characters>();

        jugador.enCinematica = true;
        aldeano.enCinematica = true;
        aldeano.transform.localScale = new Vector3(-1f, 1f, 1f);
        // The walk stops 2 units short of the player. For example, with the actors 10 units apart,
        // distancia is 8, so a character at x 12 walks to x 4. The full 3D distance is applied to
        // x alone.
        float distancia = Vector3.Distance(aldeano.transform.position, jugador.transform.position) - 2;
        Vector3 destino = new Vector3(aldeano.transform.position.x - distancia, aldeano.transform.position.y, aldeano.transform.position.z);

        // The Characters component moves while mover is set. The next line waits until the
        // character's x reaches destino, then movement is cleared.
        aldeano.mover = Characters.Mover.Izquierda;
        yield return new WaitUntil(() => aldeano.transform.position.x <= destino.x);
        aldeano.mover = Characters.Mover.Ninguno;

        // Each line follows the same steps: Hablar with its index, wait until hablando is false,
        // pause 0.2 s, wait for a Jump press, then NoHablar and pause again before the next
        // speaker.
        aldeano.Hablar(0);
        yield return new WaitUntil(() => !aldeano.hablando);
        yield return new WaitForSeconds(0.2f);
        yield return new WaitUntil(() => Input.GetButtonDown("Jump"));
        aldeano.NoHablar();
        yield return new WaitForSeconds(.2f);

        jugador.Hablar(1);
        yield return new WaitUntil(() => !jugador.hablando);
        yield return new WaitForSeconds(0.2f);
        yield return new WaitUntil(() => Input.GetButtonDown("Jump"));
        jugador.NoHablar();
        yield return new WaitForSeconds(.2f);

        aldeano.Hablar(2);
        yield return new WaitUntil(() => !aldeano.hablando);
        yield return new WaitForSeconds(0.2f);
        yield return new WaitUntil(() => Input.GetButtonDown("Jump"));
        aldeano.Hablar(3);
        yield return new WaitUntil(() => !aldeano.hablando);
        yield return new WaitForSeconds(0.2f);
        yield return new WaitUntil(() => Input.GetButtonDown("Jump"));
        aldeano.NoHablar();
        yield return new WaitForSeconds(.2f);

        jugador.Hablar(4);
        yield return new WaitUntil(() => !jugador.hablando);
        yield return new WaitForSeconds(0.2f);
        yield return new WaitUntil(() => Input.GetButtonDown("Jump"));
        jugador.NoHablar();

        // Cinematica_0 never sets repetir back, so once it finishes this component does not start
        // it again.
        jugador.enCinematica = false;
        aldeano.enCinematica = false;
    }

    IEnumerator Cinematica_1() {
        repetir = false;

        Player jugador = actores[0].GetComponent<Player>();
        Characters aldeano = actores[1].GetComponent<Characters>();

        jugador.enCinematica = true;
        aldeano.enCinematica = true;

        // Sets the character's x scale sign from which side the player is on. Equal x positions
        // leave the scale unchanged.
        if (jugador.transform.position.x > aldeano.transform.position.x) {
            aldeano.transform.localScale = new Vector3(1f, 1f, 1f);
        }
        else if (jugador.transform.position.x < aldeano.transform.position.x) {
            aldeano.transform.localScale = new Vector3(-1f, 1f, 1f);
        }

        aldeano.Hablar(0);
        yield return new WaitUntil(() => !aldeano.hablando);
        yield return new WaitForSeconds(0.2f);
        yield return new WaitUntil(() => Input.GetButtonDown("Jump"));
        aldeano.NoHablar();
        yield return new WaitForSeconds(.2f);

        jugador.Hablar(1);
        yield return new WaitUntil(() => !jugador.hablando);
        yield return new WaitForSeconds(0.2f);
        yield return new WaitUntil(() => Input.GetButtonDown("Jump"));
        jugador.NoHablar();
        yield return new WaitForSeconds(.2f);

        aldeano.Hablar(2);
        yield return new WaitUntil(() => !aldeano.hablando);
        yield return new WaitForSeconds(0.2f);
        yield return new WaitUntil(() => Input.GetButtonDown("Jump"));
        aldeano.Hablar(3);
        yield return new WaitUntil(() => !aldeano.hablando);
        yield return new WaitForSeconds(0.2f);
        yield return new WaitUntil(() => Input.GetButtonDown("Jump"));
        aldeano.NoHablar();
        yield return new WaitForSeconds(.2f);

        jugador.Hablar(4);
        yield return new WaitUntil(() => !jugador.hablando);
        yield return new WaitForSeconds(0.2f);
        yield return new WaitUntil(() => Input.GetButtonDown("Jump"));
        jugador.NoHablar();

        jugador.enCinematica = false;
        aldeano.enCinematica = false;
        // Re-arms the gate, so while the player stays inside the trigger the scene can play again:
        // on the next key press when interactuable, or on the next frame otherwise.
        repetir = true;
    }
}
