using UnityEngine;

public class EscudoVacio : MonoBehaviour
{
    protected Player player;
    protected Animator animator;

    // Start is called before the first frame update
    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
        animator = GetComponent<Animator>();
    }

    // Update is called once per frame
    protected void Update()
    {
        // Pushes favorAtenea into the animator every frame. Update is protected so LogoEscudo can
        // call it.
        animator.SetInteger("Born", player.favorAtenea);
    }
}
