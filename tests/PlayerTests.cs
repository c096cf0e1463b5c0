/*
 * Plays the hero through input: running and turning, held jumps, coyote time and crouching; the
 * shield and stamina; sword combos; the bow and quiver; pickups and zones; and the gods' favours.
 * Each test loads the level fresh, sets axes and buttons, advances frames and reads the Animator
 * state, nuevoEstado, the rigidbody and private fields. Timings are frame counts, so changing
 * animation lengths or speeds in the scene can move the frame an assertion lands on.
 */
using UnityEngine;
using Cinemachine;
using Xunit;

public class PlayerTests
{
    static string Estado(Player p) => p.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Idle") ? "Idle" : p.nuevoEstado.ToString();
    static bool Anim(Player p, string s) => p.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(s);
    static float Vy(Player p) => p.GetComponent<Rigidbody2D>().velocity.y;

    [Fact]
    public void Moverse()
    {
        Player p = Escena.Nivel();
        // Running left flips the x scale to -1; an axis of 0.05 does not turn the hero back, while
        // 1 does.
        Input.SetAxis("Horizontal", -1);
        Engine.Frames(10);
        Assert.Equal(Player.PlayerState.Corriendo, p.nuevoEstado);
        Assert.Equal(-1, p.transform.localScale.x);
        Assert.True(p.transform.position.x < -0.5f);
        Input.SetAxis("Horizontal", 0.05f);
        Engine.Frames(2);
        Assert.Equal(-1, p.transform.localScale.x);
        Input.SetAxis("Horizontal", 1);
        Engine.Frames(2);
        Assert.Equal(1, p.transform.localScale.x);
        Input.ReleaseAll();
        Engine.Frames(2);
        Assert.Equal(Player.PlayerState.Quieto, p.nuevoEstado);

        // Jump rises while held, for at most tiempoTotalDeSalto (0.3 s), and stops on release.
        Input.SetButton("Jump", true);
        Engine.Frames(15);
        Assert.Equal(8f, Vy(p));
        Engine.Frames(10);
        Assert.True(Vy(p) < 8f);
        Input.ReleaseAll();
        Engine.Frame();
        while (!Campos.Leer<bool>(p, "detectaSuelo")) Engine.Frame();
        Assert.Equal(Player.PlayerState.Quieto, p.nuevoEstado);
        // Landing, seen through detectaSuelo, leaves a dust effect and the "Licarion 2" sound in
        // the scene.
        Assert.NotNull(GameObject.Find("Polvo(Clone)"));
        Assert.NotNull(GameObject.Find("Sonido Licarion 2"));
        // After a five-frame tap, one frame past release the rise speed is already below 8.
        Escena.Pulsar(5, "Jump");
        Engine.Frame();
        Assert.True(Vy(p) < 8f);

        // Coyote time: a jump just after walking off the end of the ground.
        Campos.Mover(p, 59.9f);
        Input.SetAxis("Horizontal", 1);
        while (Campos.Leer<bool>(p, "detectaSuelo")) Engine.Frame();
        Escena.Pulsar(2, "Jump");
        // estaSaltando is true even though the ground was left before the press.
        Assert.True(Campos.Leer<bool>(p, "estaSaltando"));

        Input.ReleaseAll();
        Campos.Mover(p, 0);
        // The crouch threshold on Vertical lies between -0.8 and -0.9; crouching shrinks the box
        // collider to 0.8 by 1.
        Input.SetAxis("Vertical", -0.8f);
        Engine.Frames(2);
        Assert.Equal(Player.PlayerState.Quieto, p.nuevoEstado);
        Input.SetAxis("Vertical", -0.9f);
        Engine.Frames(2);
        Assert.Equal(Player.PlayerState.Agachado, p.nuevoEstado);
        Assert.Equal(new Vector2(0.8f, 1), p.GetComponent<BoxCollider2D>().size);
    }

    [Fact]
    public void Defenderse()
    {
        Player p = Escena.Nivel();
        // Holding Fire 2 raises the shield; adding down switches the animator to ShieldCover.
        Input.SetButton("Fire 2", true);
        Engine.Frames(2);
        Assert.Equal(Player.PlayerState.Escudo, p.nuevoEstado);
        Input.SetAxis("Vertical", -1);
        Engine.Frames(2);
        Assert.True(Anim(p, "ShieldCover"));
        // While shielded, 30 damage costs 30 stamina (100 to 70) and no health; stamina holds for
        // 170 frames, then rises past 100 within 60 more; at 0 stamina the shield no longer
        // protects, and unshielded a hit takes health from 4 to 3.
        p.TakeDamage(30);
        Assert.Equal(70, p.aguanteActual);
        Assert.Equal(5, p.saludActual);
        Engine.Frames(170);
        Assert.Equal(70, p.aguanteActual);
        Engine.Frames(60);
        Assert.True(p.aguanteActual > 100);
        p.aguanteActual = 0;
        p.TakeDamage(30);
        Assert.Equal(4, p.saludActual);
        Input.ReleaseAll();
        Engine.Frames(2);
        p.TakeDamage(30);
        Assert.Equal(3, p.saludActual);

        // A hit at 0 health brings the hero back with 5 health at x = 0, to one decimal place.
        Campos.Mover(p, -1);
        p.saludActual = 0;
        p.TakeDamage(1);
        Engine.Frame();
        Assert.Equal(5, p.saludActual);
        Assert.Equal(0, p.transform.position.x, 1);
    }

    [Fact]
    public void AtacarConLaEspada()
    {
        Player p = Escena.Nivel();
        // A low enemy in front is in reach of the crouched hit point only.
        Player nemesis = GameObject.Find("Nemesis").GetComponent<Player>();
        // Nemesis is disabled and its box lowered to 0.6 high at offset -0.7, so a standing swing
        // leaves 120 while a crouched one takes it to 110 and sets the camera noise gain to 2.
        nemesis.enabled = false;
        Campos.Mover(nemesis, 25);
        BoxCollider2D caja = nemesis.GetComponent<BoxCollider2D>();
        caja.size = new Vector2(0.8f, 0.6f);
        caja.offset = new Vector2(0, -0.7f);
        Campos.Mover(p, nemesis.transform.position.x - 1f);
        Escena.Pulsar(1, "Fire 1");
        Engine.Frames(60);
        Assert.Equal(120, Campos.Leer<int>(nemesis, "vidaActual"));
        Input.SetAxis("Vertical", -1);
        Engine.Frames(2);
        Escena.Pulsar(1, "Fire 1");
        Engine.Frames(15);
        Assert.Equal(110, Campos.Leer<int>(nemesis, "vidaActual"));
        Assert.Equal(2f, GameObject.Find("CM vcam1").GetComponent<CinemachineBasicMultiChannelPerlin>().m_AmplitudeGain);
        Input.ReleaseAll();
        Campos.Mover(p, 0);
        Engine.Frames(60);

        // Three presses 25 frames apart chain Attack1, Attack2 and Attack3, with nuevoEstado t1
        // between the first two, and the hero is Quieto again within 120 frames.
        Escena.Pulsar(1, "Fire 1");
        Assert.True(Anim(p, "Attack1"));
        Engine.Frames(25);
        Assert.Equal(Player.PlayerState.t1, p.nuevoEstado);
        Escena.Pulsar(1, "Fire 1");
        Assert.True(Anim(p, "Attack2"));
        Engine.Frames(25);
        Escena.Pulsar(1, "Fire 1");
        Assert.True(Anim(p, "Attack3"));
        Engine.Frames(120);
        Assert.Equal(Player.PlayerState.Quieto, p.nuevoEstado);

        // Crouched, Fire 1 plays Ataque Agachado 1; after 20 frames of jump, it plays Ataque Aire
        // 3.
        Input.SetAxis("Vertical", -1);
        Engine.Frames(2);
        Escena.Pulsar(1, "Fire 1");
        Assert.True(Anim(p, "Ataque Agachado 1"));
        Input.ReleaseAll();
        Engine.Frames(60);
        Escena.Pulsar(20, "Jump");
        Escena.Pulsar(1, "Fire 1");
        Assert.True(Anim(p, "Ataque Aire 3"));
    }

    /// <summary>
    /// Presses Fire 3 and waits 25 frames for the arrow; GameObject.Find returns null when none
    /// exists, and the first match if an earlier arrow is still flying.
    /// </summary>
    static GameObject Disparar(Player p)
    {
        Escena.Pulsar(1, "Fire 3");
        Engine.Frames(25);
        return GameObject.Find("Flecha(Clone)");
    }

    [Fact]
    public void DispararConElArco()
    {
        Player p = Escena.Nivel();
        // Standing shot: the arrow appears at y 1.3, more than 0.6 right of x = 0, flying at 12,
        // and the quiver drops from 12 to 11; a shot 20 frames later spawns nothing.
        GameObject flecha = Disparar(p);
        Assert.True(Anim(p, "GroundShot"));
        Assert.Equal(1.3f, flecha.transform.position.y, 3);
        Assert.True(flecha.transform.position.x > 0.6f);
        Assert.Equal(12, flecha.GetComponent<Rigidbody2D>().velocity.x);
        Assert.Equal(11, p.carcajActual);
        Engine.Frames(20);
        Assert.Null(Disparar(p));

        // Facing left and crouched: CoverShot, the arrow at y 0.7, more than 0.6 left of the hero,
        // flying at -12.
        Engine.Frames(60);
        Input.SetAxis("Horizontal", -1);
        Engine.Frame();
        Input.SetAxis("Vertical", -1);
        Engine.Frames(2);
        flecha = Disparar(p);
        Assert.True(Anim(p, "CoverShot"));
        Assert.Equal(0.7f, flecha.transform.position.y, 3);
        Assert.True(flecha.transform.position.x < p.transform.position.x - 0.6f);
        Assert.Equal(-12, flecha.GetComponent<Rigidbody2D>().velocity.x);
        Engine.Frames(40);
        Input.ReleaseAll();
        Engine.Frames(90);

        // A shot after ten jump frames plays AirShot; after the three shots the quiver holds 9.
        Escena.Pulsar(10, "Jump");
        Escena.Pulsar(1, "Fire 3");
        Engine.Frame();
        Assert.True(Anim(p, "AirShot"));
        Input.ReleaseAll();
        Engine.Frames(120);
        Assert.Equal(9, p.carcajActual);

        // A crouched shot spends one arrow, even when the hero stands up as it ends.
        p.carcajActual = 1;
        Input.SetAxis("Vertical", -1);
        Engine.Frames(2);
        Disparar(p);
        Engine.Frames(8);
        Input.ReleaseAll();
        Engine.Frames(60);
        Assert.Equal(0, p.carcajActual);

        // With an empty quiver, Fire 3 spawns no arrow and the hero stays Quieto.
        p.carcajActual = 0;
        Assert.Null(Disparar(p));
        Assert.Equal(Player.PlayerState.Quieto, p.nuevoEstado);
    }

    [Fact]
    public void ZonasYObjetos()
    {
        Player p = Escena.Nivel();
        Player nemesis = GameObject.Find("Nemesis").GetComponent<Player>();
        // Nemesis is hurt to 70, the hero set to 2 health and 3 arrows; the zone at x = -3
        // restores health to 5 and arrows to 12, and resets Nemesis to 120 at x = 25.
        Engine.Frames(30);
        nemesis.ActualizarVida(50);
        p.saludActual = 2;
        p.carcajActual = 3;
        Campos.Mover(p, -3);
        Assert.Equal(5, p.saludActual);
        Assert.Equal(12, p.carcajActual);
        Assert.Equal(120, Campos.Leer<int>(nemesis, "vidaActual"));
        Assert.Equal(25, nemesis.transform.position.x, 0.1);

        // The pickup at x = 16 adds 2 arrows, 12 to 14, and is removed.
        Campos.Mover(p, 16);
        Assert.Equal(14, p.carcajActual);
        Assert.Null(GameObject.Find("Municion"));

        // At x = 2.25, Fire 2 or Fire 5 reads instead of shielding, and Leyendo ends one frame
        // after release.
        Campos.Mover(p, 2.25f);
        Escena.Pulsar(3, "Fire 2");
        Assert.Equal(Player.PlayerState.Leyendo, p.nuevoEstado);
        Engine.Frame();
        Assert.Equal(Player.PlayerState.Quieto, p.nuevoEstado);
        Escena.Pulsar(3, "Fire 5");
        Assert.Equal(Player.PlayerState.Leyendo, p.nuevoEstado);
        Engine.Frame();

        // At x = -14 Fire 2 shields as usual; moving to x = -10 sets puedeCubrir back to true
        // after it was forced false.
        Campos.Mover(p, -14);
        Escena.Pulsar(3, "Fire 2");
        Assert.Equal(Player.PlayerState.Escudo, p.nuevoEstado);
        Engine.Frames(2);
        Escenas.Campos(p, ("puedeCubrir", false));
        Campos.Mover(p, -10);
        Assert.True(Campos.Leer<bool>(p, "puedeCubrir"));
    }

    [Fact]
    public void FavoresDeLosDioses()
    {
        Player p = Escena.Nivel();
        // Demeter raises maximum and current health to 8, Hestia magic to 6, Atenea sets favour 2;
        // from favorHermes 0, three Hermes encounters give hermesCharge 4.
        p.GodEncounter("Demeter");
        Assert.Equal((8, 8), (p.saludMax, p.saludActual));
        p.GodEncounter("Hestia");
        Assert.Equal((6, 6), (p.magiaMax, p.magiaActual));
        p.GodEncounter("Atenea");
        Assert.Equal(2, p.favorAtenea);
        Escenas.Campos(p, ("favorHermes", 0));
        p.GodEncounter("Hermes");
        p.GodEncounter("Hermes");
        p.GodEncounter("Hermes");
        Assert.Equal(4, Campos.Leer<int>(p, "hermesCharge"));

        // Curar sets health rather than adding, so 8 becomes 3; the H key heals nothing until
        // Hera's favour, then brings health to 5.
        p.Curar(3);
        Assert.Equal(3, p.saludActual);
        Escena.Pulsar(1, "H");
        Assert.Equal(3, p.saludActual);
        p.GodEncounter("Hera");
        Escena.Pulsar(1, "H");
        Assert.Equal(5, p.saludActual);

        // Hermes' jumps in the air: hermesCharge of them, and no more.
        Escenas.Campos(p, ("hermesCharge", 2));
        Escena.Pulsar(12, "Jump");
        Engine.Frames(10);
        // The first two presses in the air each reset vertical speed to 8; the third leaves it
        // below 8.
        for (int i = 0; i < 3; i++)
        {
            Escena.Pulsar(1, "Jump");
            Assert.Equal(i < 2 ? 8f : Vy(p), Vy(p));
            Assert.True(i < 2 || Vy(p) < 8f);
        }

        // The glide: 4 s at favour 4, 2 s otherwise.
        foreach (var (favor, frames) in new[] { (4, 240), (3, 120) })
        {
            // Dropped from y = 300 with LeftShift held, the fall stays at -2 until 5 frames before
            // the limit and is faster 15 frames after it; the 300 frames after release let the
            // hero land before the next round.
            Escenas.Campos(p, ("favorHermes", favor));
            Campos.Mover(p, 0, 300);
            Input.SetButton("LeftShift", true);
            Engine.Frames(frames - 5);
            Assert.Equal(-2f, Vy(p));
            Engine.Frames(20);
            Assert.True(Vy(p) < -2f);
            Input.ReleaseAll();
            Engine.Frames(300);
        }

        // Rezar toward x - 5 turns the hero left and plays T Rezar; while Rezando, walking input
        // leaves x unchanged to two decimals, and after DejarDeRezar the hero walks on.
        float x = p.transform.position.x;
        p.Rezar(x - 5);
        Assert.Equal(-1, p.transform.localScale.x);
        Assert.True(Anim(p, "T Rezar"));
        Input.SetAxis("Horizontal", 1);
        Engine.Frames(10);
        Assert.Equal(Player.PlayerState.Rezando, p.nuevoEstado);
        Assert.Equal(x, p.transform.position.x, 2);
        p.DejarDeRezar();
        Engine.Frames(5);
        Assert.True(p.transform.position.x > x + 0.1f);
    }
}
