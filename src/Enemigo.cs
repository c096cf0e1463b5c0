/*
 * Tracks an enemy's health and shows it on a bar that appears on each hit and hides after delay
 * seconds. It also damages the Player on contact. TakeDamage lowers currentHealth, restarts the
 * hide timer and destroys the object at zero or below. Update rescales barra every frame from the
 * health ratio, while reflejo eases toward the same scale at animSpeed per second, so it trails
 * behind after a hit.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Enemigo : MonoBehaviour
{
    public int maxHealth = 120;
    public int currentHealth;

    public GameObject barraDeSalud;
    public Image barra;
    public Image reflejo;
    public float animSpeed;
    public float delay;

    public float damage = 0.2f;

    private Player player;
    private Animator animator;

    // Start is called before the first frame update
    void Start()
    {
        animator = GetComponent<Animator>();

        currentHealth = maxHealth;
        barraDeSalud.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        // Integer arithmetic: 45 of 120 gives 4500 / 120 = 37, so the bar moves in whole-percent
        // steps (scale 0.37). Health below zero would give a negative scale.
        float percentage = currentHealth * 100 / maxHealth;
        Vector3 newScale = new Vector3(percentage / 100, barra.transform.localScale.y, barra.transform.localScale.z);

        barra.transform.localScale = newScale;
        reflejo.transform.localScale = Vector3.MoveTowards(reflejo.transform.localScale, newScale, animSpeed * Time.deltaTime);
    }

    public void TakeDamage(int damage)
    {
        // Cancels the pending HideHealth so each new hit keeps the bar up for a full delay again.
        StopAllCoroutines();
        barraDeSalud.SetActive(true);
        currentHealth -= damage;
        barra.GetComponent<Animator>().Play("reflex");
        StartCoroutine(HideHealth(delay));
        animator.Play("Damage");

        if (currentHealth <= 0)
        {
            Destroy(gameObject);
        }
    }

    public IEnumerator HideHealth(float time)
    {
        yield return new WaitForSeconds(time);
        barraDeSalud.SetActive(false);
    }

    private void OnCollisionEnter2D(Collision2D col)
    {
        if (col.gameObject.tag == "Player")
        {
            // The player that touched it takes the damage held in damage.
            player = col.gameObject.GetComponent<Player>();
            player.SendMessage("TakeDamage", damage);
        }
    }
}
