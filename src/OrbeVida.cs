using UnityEngine;

public class OrbeVida : MonoBehaviour
{
    private Animator animator;
    private Player player;
    // Start is called before the first frame update
    void Start()
    {
        animator = GetComponent<Animator>();
        // Needs an object named exactly "Licarion" with a Player component.
        player = GameObject.Find("Licarion").GetComponent<Player>();
    }

    // Update is called once per frame
    void Update()
    {
        // Current health drives the animator's "Ids" parameter every frame.
        animator.SetFloat("Ids", player.saludActual);
    }
}
