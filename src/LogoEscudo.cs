using UnityEngine;

public class LogoEscudo : EscudoVacio
{
    // Update is called once per frame
    private new void Update()
    {
        base.Update();
        animator.SetBool("ShieldIsReady", player.shieldReady);
    }

    public void ResetShield()
    {
        // Sets shieldReady back to true.
        player.shieldReady = true;
    }
}
