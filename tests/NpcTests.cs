/*
 * Exercises Nemesis, a Player used as an enemy, and the older Enemigo: patrols between resting
 * points, jumping steps and turning at walls and edges, the chase, attack and return cycle, the
 * health bar and death, and arrows. Private fields are set through Escenas.Campos and read through
 * Campos.Leer, so renaming those fields fails these tests at run time rather than at compile time.
 * Bloque adds a 1-wide ground block standing on y = 0.
 */
using UnityEngine;
using Xunit;

public class NpcTests
{
    static Player Nemesis() => GameObject.Find("Nemesis").GetComponent<Player>();
    static float Vx(Component c) => c.GetComponent<Rigidbody2D>().velocity.x;

    static GameObject Bloque(float x, float alto)
    {
        // Centred at half its height, so a block of height 3 spans y 0 to 3; the Ground tag and
        // ground layer let ground checks find it.
        GameObject bloque = Escenas.Objeto("Bloque", new Vector3(x, alto / 2, 0), tag: "Ground", capa: Escenas.capaSuelo);
        Escenas.Caja(bloque, new Vector2(1, alto));
        return bloque;
    }

    [Fact]
    public void Patrullar()
    {
        Player p = Escena.Nivel();
        Player n = Nemesis();
        // With hostil off Nemesis only patrols: it rests at the left end (x at most 22.05) for
        // between 50 and 65 frames, then walks right to at least x = 28 and rests again.
        Escenas.Campos(n, ("hostil", false));
        Campos.Mover(p, 23.5f);
        Escena.Hasta(() => n.estado == Characters.Estados.Quieto);
        Assert.True(n.transform.position.x <= 22.05f);
        Engine.Frames(50);
        Assert.Equal(Characters.Estados.Quieto, n.estado);
        Engine.Frames(15);
        Assert.Equal(Characters.Estados.Deambulando, n.estado);
        Assert.True(Vx(n) > 0);
        Escena.Hasta(() => n.estado == Characters.Estados.Quieto);
        Assert.True(n.transform.position.x >= 28);

        // With giroInstantaneo on, after walking back left, the turn at the left end finds it
        // already walking right in Deambulando.
        Escenas.Campos(n, ("giroInstantaneo", true));
        Engine.Frames(70);
        Escena.Hasta(() => Vx(n) > 0);
        Assert.True(n.transform.position.x <= 22.05f);
        Assert.Equal(Characters.Estados.Deambulando, n.estado);
    }

    [Fact]
    public void SaltarEscalonesYVolverAnteMurosYBordes()
    {
        Player p = Escena.Nivel();
        Player n = Nemesis();
        Escenas.Campos(n, ("hostil", false));
        // A 0.4-high step at x = 21 in its path sets botonVirtual, and a frame later it jumps at 6
        // upward; a step this low does not make it turn back.
        GameObject escalon = Bloque(21, 0.4f);
        Escena.Hasta(() => Campos.Leer<bool>(n, "botonVirtual"));
        Engine.Frame();
        Assert.Equal(6f, n.GetComponent<Rigidbody2D>().velocity.y);
        Assert.False(Campos.Leer<bool>(n, "debeVolver"));
        Object.Destroy(escalon);

        // A 3-high wall spanning x 20.5 to 21.5 instead sets debeVolver once Nemesis stands beside
        // it at 22.2.
        Bloque(21, 3);
        Campos.Mover(n, 22.2f);
        Assert.True(Campos.Leer<bool>(n, "debeVolver"));

        // A chase stops at the end of the ground, with the hero beyond it.
        Escenas.Campos(n, ("hostil", true));
        // This ground spans x 62 to 78 with its top at y = 0, leaving a gap past the main ground's
        // end near x = 60; the hero stands on it at 62.5.
        GameObject otroSuelo = Escenas.Objeto("Otro suelo", new Vector3(70, -1, 0), tag: "Ground", capa: Escenas.capaSuelo);
        Escenas.Caja(otroSuelo, new Vector2(16, 2));
        Campos.Mover(n, 58.5f);
        Campos.Mover(p, 62.5f);
        Engine.Frames(60);
        Assert.Equal(Characters.Estados.Persiguiendo, n.estado);
        Assert.True(Campos.Leer<bool>(n, "debeVolver"));
        // Nemesis keeps chasing but stops between 58.5 and 60 rather than walking into the gap.
        Assert.InRange(n.transform.position.x, 58.5f, 60f);
    }

    [Fact]
    public void CicloHostil()
    {
        Player p = Escena.Nivel();
        Player n = Nemesis();
        // The hero is placed above at (21, 6); Nemesis is not chasing yet, and once it starts its
        // velocidad rises to 3.
        Campos.Mover(p, 21, 6);
        Assert.NotEqual(Characters.Estados.Persiguiendo, n.estado);
        Escena.Hasta(() => n.estado == Characters.Estados.Persiguiendo);
        Assert.Equal(3f, Campos.Leer<float>(n, "velocidad"));
        Escena.Hasta(() => n.estado == Characters.Estados.Atacando);
        // Twenty frames into the attack one hit has taken the hero from 5 to 4 health; with the
        // shield held, further hits cost stamina, leaving 50, and no health.
        Engine.Frames(20);
        Assert.Equal(4, p.saludActual);
        Input.SetButton("Fire 2", true);
        Engine.Frames(60);
        Assert.Equal(4, p.saludActual);
        Assert.Equal(50, p.aguanteActual);
        Input.ReleaseAll();

        // Moving the hero back to 0 makes Nemesis go Regresando, then Deambulando again at its
        // home x = 25 with velocidad back to 2.
        Campos.Mover(p, 0);
        Escena.Hasta(() => n.estado == Characters.Estados.Regresando);
        Escena.Hasta(() => n.estado == Characters.Estados.Deambulando);
        Assert.Equal(25, n.transform.position.x, 0.1);
        Assert.Equal(2f, Campos.Leer<float>(n, "velocidad"));
    }

    [Fact]
    public void VidaDelEnemigo()
    {
        Escena.Nivel();
        Player n = Nemesis();
        GameObject barra = Campos.Leer<GameObject>(n, "barraDeSalud");
        GameObject nivel = Campos.Leer<GameObject>(n, "nivelDeBarra"), efecto = Campos.Leer<GameObject>(n, "effectoDeBarra");
        // Taking 30 from 120 leaves 90, so the bar level is 90 / 120 = 0.75, while the effect bar
        // lags above 0.75 and catches up within 90 frames.
        n.ActualizarVida(30);
        Engine.Frame();
        Assert.Equal(90, Campos.Leer<int>(n, "vidaActual"));
        Assert.True(barra.activeSelf);
        Assert.Equal(0.75f, nivel.transform.localScale.x);
        Assert.True(efecto.transform.localScale.x > 0.75f);
        Engine.Frames(90);
        Assert.Equal(0.75f, efecto.transform.localScale.x);
        // Each hit keeps the bar shown; it hides between 90 and 130 frames after the last one.
        n.ActualizarVida(1);
        Engine.Frames(90);
        Assert.True(barra.activeSelf);
        Engine.Frames(40);
        Assert.False(barra.activeSelf);

        // A hit larger than the remaining health kills: Cover animation, EnemyDead tag, Muerto
        // state, hidden and empty bar; 89 - 200 gives -111, and the later hit of 10 leaves -111,
        // so a dead enemy takes no more damage.
        n.ActualizarVida(200);
        Engine.Frame();
        Assert.True(n.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Cover"));
        Assert.Equal(("EnemyDead", Characters.Estados.Muerto), (n.tag, n.estado));
        Assert.False(barra.activeSelf);
        Assert.Equal(0, nivel.transform.localScale.x);
        n.ActualizarVida(10);
        Assert.Equal(-111, Campos.Leer<int>(n, "vidaActual"));

        // Revivir restores 120 health, Deambulando, position (25, 1, 0) and a right-facing scale
        // even after being flipped.
        n.transform.localScale = new Vector3(-1, 1, 1);
        n.Revivir();
        Assert.Equal((120, Characters.Estados.Deambulando), (Campos.Leer<int>(n, "vidaActual"), n.estado));
        Assert.Equal(new Vector3(25, 1, 0), n.transform.position);
        Assert.Equal(1, n.transform.localScale.x);
    }

    [Fact]
    public void Flechas()
    {
        Player p = Escena.Nivel();
        GameObject prefab = Campos.Leer<GameObject>(p, "flecha");
        // An arrow spawned at y = -0.5 is gone within two frames.
        Object.Instantiate(prefab, new Vector3(3, -0.5f, 0), Quaternion.identity);
        Engine.Frames(2);
        Assert.Null(GameObject.Find("Flecha(Clone)"));

        // A 3-high block at x = 5 stops the arrow, which stays with zero x speed and vanishes
        // within 135 frames.
        Bloque(5, 3);
        GameObject flecha = Object.Instantiate(prefab, new Vector3(2, 1.3f, 0), Quaternion.identity);
        Engine.Frames(20);
        Assert.True(flecha);
        Assert.Equal(0, flecha.GetComponent<Rigidbody2D>().velocity.x);
        Engine.Frames(115);
        Assert.False(flecha);

        // Arrows take the hero's facing when spawned: facing left, one flies at -12 with x scale
        // -1 and is gone within 60 frames.
        p.transform.localScale = new Vector3(-1, 1, 1);
        flecha = Object.Instantiate(prefab, new Vector3(-1, 1.3f, 0), Quaternion.identity);
        Engine.Frames(30);
        Assert.Equal((-12f, -1f), (flecha.GetComponent<Rigidbody2D>().velocity.x, flecha.transform.localScale.x));
        Engine.Frames(30);
        Assert.False(flecha);

        Player n = Nemesis();
        p.transform.localScale = Vector3.one;
        // An arrow spawned 2 units left of Nemesis hits it: 120 becomes 100, and velocidad goes to
        // 3, the chasing speed seen in CicloHostil.
        flecha = Object.Instantiate(prefab, new Vector3(n.transform.position.x - 2, 1.3f, 0), Quaternion.identity);
        Engine.Frames(15);
        Assert.False(flecha);
        Assert.Equal(100, Campos.Leer<int>(n, "vidaActual"));
        Assert.Equal(3f, Campos.Leer<float>(n, "velocidad"));
    }

    [Fact]
    public void EnemigoAntiguo()
    {
        Player p = Escena.Nivel();
        Enemigo e = GameObject.Find("Esqueleto").GetComponent<Enemigo>();
        // Enemigo exposes its fields: 30 damage takes 120 to 90, the bar to 0.75 with reflejo
        // lagging above it, and plays Damage.
        e.TakeDamage(30);
        Engine.Frame();
        Assert.True(e.barraDeSalud.activeSelf);
        Assert.Equal(90, e.currentHealth);
        Assert.True(e.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Damage"));
        Assert.Equal(0.75f, e.barra.transform.localScale.x);
        Assert.True(e.reflejo.transform.localScale.x > 0.75f);
        Engine.Frames(100);
        e.TakeDamage(30);
        Engine.Frames(100);
        Assert.True(e.barraDeSalud.activeSelf);
        Engine.Frames(30);
        Assert.False(e.barraDeSalud.activeSelf);

        // Walking right into the skeleton from x = 38.5 costs the hero one health within 20
        // frames.
        Campos.Mover(p, 38.5f);
        Input.SetAxis("Horizontal", 1);
        Engine.Frames(20);
        Assert.Equal(4, p.saludActual);
        // Its last 60 health (120 - 30 - 30) removes it; a destroyed GameObject converts to false.
        e.TakeDamage(60);
        Engine.Frame();
        Assert.False(GameObject.Find("Esqueleto"));
    }
}
