using UnityEngine;

public class OrbeAguante : MonoBehaviour
{
    private float time;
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
        time = Time.deltaTime;
        // The animator reads current magic as "value" every frame.
        animator.SetFloat("value", player.magiaActual);
    }

    public void ResetTime()
    {
        time = 0;
    }
}
