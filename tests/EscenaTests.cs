using System.Reflection;
using UnityEngine;
using Cinemachine;
using TMPro;
using Xunit;

public class EscenaTests
{
    /// <summary>
    /// Reads the TextMeshPro text of the GameObject held in the named private field, "dialogo" for
    /// the line and "locutor" for the speaker's name.
    /// </summary>
    static string Texto(Characters c, string campo) => Campos.Leer<GameObject>(c, campo).GetComponent<TextMeshProUGUI>().text;
    static bool Globo(Characters c) => Campos.Leer<GameObject>(c, "globoDeDialogo").activeSelf;
    /// <summary>
    /// The full expected text of dialogue line i, as loaded into the Game Master's list.
    /// </summary>
    static string Linea(int i) => GameMaster.instancia.dialogos.lista[i].textoDelDialogo;

    /// <summary>Lines 0 to 4 in turn, each in its speaker's bubble; Jump completes the first.</summary>
    static void Conversacion(Player p, Characters aldeano, string nombre)
    {
        Characters[] locutores = { aldeano, p, aldeano, aldeano, p };
        for (int i = 0; i < 5; i++)
        {
            Characters c = locutores[i];
            // The lambda captures the for variable i, which works only because Hasta evaluates it
            // before the loop moves on; it waits until the line is typing or already fully shown
            // in that speaker's bubble.
            Escena.Hasta(() => c.hablando || Globo(c) && Texto(c, "dialogo") == Linea(i));
            // True for i = 1 and i = 4, the hero's lines, matching locutores; for example i = 2
            // expects the villager's name.
            Assert.Equal(i % 4 == 1 || i == 4 ? "Licarion" : nombre, Texto(c, "locutor"));
            // Only on the first line, a Jump press while typing must stop the typing at once, with
            // the full line shown afterwards.
            if (i == 0)
            {
                Escena.Pulsar(1, "Jump");
                Assert.False(c.hablando);
            }
            // Fifteen frames separate the completed line, the Jump that advances it and the wait
            // for the next line.
            Escena.Hasta(() => Texto(c, "dialogo") == Linea(i));
            Engine.Frames(15);
            Escena.Pulsar(1, "Jump");
            Engine.Frames(15);
        }
        Assert.False(p.enCinematica || aldeano.enCinematica);
        Assert.False(Globo(p) || Globo(aldeano));
    }

    [Fact]
    public void CinematicaAlEntrar()
    {
        Player p = Escena.Nivel();
        Characters aldeano = GameObject.Find("Aldeano").GetComponent<Characters>();
        Assert.False(Globo(aldeano));
        // Walking right reaches the villager's trigger; input is released as soon as the cinematic
        // starts.
        Input.SetAxis("Horizontal", 1);
        Escena.Hasta(() => p.enCinematica);
        Input.ReleaseAll();
        Assert.True(aldeano.enCinematica);
        // The villager turns to face the hero, who is on its left, so its x scale becomes -1.
        Assert.Equal(-1, aldeano.transform.localScale.x);
        Escena.Hasta(() => aldeano.hablando);
        Engine.Frame();
        // Once talking starts, the villager stands about 2 units right of the hero, within 0.2,
        // with no horizontal speed.
        Assert.Equal(2, aldeano.transform.position.x - p.transform.position.x, 0.2);
        Assert.Equal(0, aldeano.GetComponent<Rigidbody2D>().velocity.x);
        Conversacion(p, aldeano, "Aldeano");

        // Walking right again from x = 0 for 60 frames must not restart the cinematic once it has
        // played.
        Campos.Mover(p, 0);
        Input.SetAxis("Horizontal", 1);
        Engine.Frames(60);
        Assert.False(p.enCinematica);
    }

    [Fact]
    public void CinematicaConE()
    {
        Player p = Escena.Nivel();
        Characters aldeana = GameObject.Find("Aldeana").GetComponent<Characters>();
        // The villager is first set facing away, so the check after the key press shows the
        // interaction turning her to scale 1; standing at -7 for 30 frames starts nothing alone.
        aldeana.transform.localScale = new Vector3(-1, 1, 1);
        Campos.Mover(p, -7);
        Engine.Frames(30);
        Assert.False(p.enCinematica);
        // Both the E key and Joystick1Button5 start the same conversation, and it can be played
        // twice in a row.
        for (int vez = 0; vez < 2; vez++)
        {
            Escena.Pulsar(1, vez == 0 ? "E" : "Joystick1Button5");
            Assert.True(p.enCinematica);
            Assert.Equal(1, aldeana.transform.localScale.x);
            Conversacion(p, aldeana, "Aldeana");
        }
    }

    [Fact]
    public void Dialogo()
    {
        Player p = Escena.Nivel();
        p.Hablar(2);
        Engine.Frames(12);
        Assert.True(p.hablando);
        Assert.StartsWith(Texto(p, "dialogo"), Linea(2));
        Assert.InRange(Texto(p, "dialogo").Length, 6, 12);
        Assert.Equal("Licarion", Texto(p, "locutor"));
        Escena.Hasta(() => !p.hablando);
        Assert.Equal(Linea(2), Texto(p, "dialogo"));

        // At speed 0 the whole line is shown within the Hablar call itself, no frame needed, with
        // hablando already false.
        GameMaster.instancia.velocidadDeDialogos = 0;
        p.Hablar(3);
        Assert.Equal((Linea(3), false), (Texto(p, "dialogo"), p.hablando));
        p.NoHablar();
        Assert.False(Globo(p));
    }

    [Fact]
    public void Interfaz()
    {
        Player p = Escena.Nivel();
        Animator escudo = GameObject.Find("Escudo").GetComponent<Animator>(), logo = GameObject.Find("Logo del Escudo").GetComponent<Animator>();
        // After the Atenea encounter, with the shield not ready, health 4 and magic 2, one frame
        // brings the shield animators to Born 2 and the orbs to 4 and 2.
        p.GodEncounter("Atenea");
        p.shieldReady = false;
        p.Curar(4);
        p.magiaActual = 2;
        Engine.Frame();
        Assert.Equal((2, 2, false), (escudo.GetInteger("Born"), logo.GetInteger("Born"), logo.GetBool("ShieldIsReady")));
        Assert.Equal(4f, GameObject.Find("Orbe de Vida").GetComponent<Animator>().GetFloat("Ids"));
        Assert.Equal(2f, GameObject.Find("Orbe de Aguante").GetComponent<Animator>().GetFloat("value"));
        // ResetShield on the logo sets ShieldIsReady on the next frame.
        logo.GetComponent<LogoEscudo>().ResetShield();
        Engine.Frame();
        Assert.True(logo.GetBool("ShieldIsReady"));

        // Orb 3 starts in Generar and settles in Reposo within 40 frames; health going from 4 to 3
        // puts it in Disminuir while orb 2 stays in Reposo, and going to 5 puts it in Restablecer.
        Animator orbe = GameObject.Find("Orbe 3").GetComponent<Animator>();
        Assert.True(orbe.GetCurrentAnimatorStateInfo(0).IsName("Generar"));
        Engine.Frames(40);
        Assert.True(orbe.GetCurrentAnimatorStateInfo(0).IsName("Reposo"));
        p.Curar(3);
        Engine.Frame();
        Assert.True(orbe.GetCurrentAnimatorStateInfo(0).IsName("Disminuir"));
        Assert.True(GameObject.Find("Orbe 2").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Reposo"));
        p.Curar(5);
        Engine.Frame();
        Assert.True(orbe.GetCurrentAnimatorStateInfo(0).IsName("Restablecer"));
    }

    [Fact]
    public void Efectos()
    {
        Player p = Escena.Nivel();
        // The dust effect plays and is destroyed between 116 and 121 frames after it appears;
        // Assert.True on a GameObject uses Unity's implicit bool, false once destroyed.
        GameObject polvo = Object.Instantiate(Campos.Leer<GameObject>(p, "ps_effectoDePolvo"), Vector3.zero, Quaternion.identity);
        Engine.Frame();
        Assert.True(polvo.GetComponent<ParticleSystem>().isPlaying);
        Engine.Frames(115);
        Assert.True(polvo);
        Engine.Frames(5);
        Assert.False(polvo);

        // With and without pitch variation, the sound object is named "Sonido " plus the clip
        // name, sits at the given point and is gone after 19 frames; a varied pitch must differ
        // from 1 and lie within 0.9 to 1.1.
        Sonido sonido = Campos.Leer<Sonido[]>(p, "audioClips")[1];
        foreach (bool variar in new[] { false, true })
        {
            SoundManager.CrearSonido(sonido, new Vector3(3, 2, 0), variar);
            AudioSource fuente = GameObject.Find("Sonido " + sonido.clip.name).GetComponent<AudioSource>();
            Assert.Equal((sonido.clip, sonido.volumen, true, new Vector3(3, 2, 0)), (fuente.clip, fuente.volume, fuente.isPlaying, fuente.transform.position));
            Assert.True(variar ? fuente.pitch != 1 && fuente.pitch >= 0.9f && fuente.pitch <= 1.1f : fuente.pitch == 1);
            Engine.Frames(19);
            Assert.False(fuente);
        }

        // Shake(3, 0.5f) keeps the noise gain at 3 after 29 frames and has set it back to 0 by
        // frame 31.
        var ruido = GameObject.Find("CM vcam1").GetComponent<CinemachineBasicMultiChannelPerlin>();
        GameObject.Find("CM vcam1").GetComponent<CinemachineShake>().Shake(3, 0.5f);
        Engine.Frames(29);
        Assert.Equal(3f, ruido.m_AmplitudeGain);
        Engine.Frames(2);
        Assert.Equal(0f, ruido.m_AmplitudeGain);
    }

    [Fact]
    public void DibujosDelEditor()
    {
        Player p = Escena.Nivel();
        Player n = GameObject.Find("Nemesis").GetComponent<Player>();
        // OnDrawGizmosSelected is non-public, so it is fetched by reflection and called directly;
        // each draw call is recorded in Gizmos.drawn in order.
        MethodInfo dibujar = typeof(Player).GetMethod("OnDrawGizmosSelected", BindingFlags.Instance | BindingFlags.NonPublic);
        dibujar.Invoke(n, null);
        Color m = Color.magenta;
        // Shape and colour of each draw on Nemesis in call order; the first sphere is centred 3
        // units right of it, and draw 9, the yellow cube, is 10 by 3.
        var esperadas = new[] { ("sphere", Color.blue), ("sphere", Color.blue), ("cube", Color.white), ("ray", m), ("ray", m), ("ray", m), ("ray", m),
            ("cube", Color.red), ("cube", m), ("cube", Color.yellow), ("cube", Color.green) };
        Assert.Equal(esperadas, UnityEngine.Gizmos.drawn.ConvertAll(g => (g.shape, g.color)));
        Assert.Equal(n.transform.position + new Vector3(3, 0, 0), UnityEngine.Gizmos.drawn[0].at);
        Assert.Equal(new Vector3(10, 3, 0), UnityEngine.Gizmos.drawn[9].size);

        // The list is cleared so the hero's draws are counted alone: three of them, the second and
        // third at (0.8, 1.2) and (0.8, 0.5).
        UnityEngine.Gizmos.drawn.Clear();
        dibujar.Invoke(p, null);
        Assert.Equal(3, UnityEngine.Gizmos.drawn.Count);
        Assert.Equal(new Vector3(0.8f, 1.2f, 0), UnityEngine.Gizmos.drawn[1].at);
        Assert.Equal(new Vector3(0.8f, 0.5f, 0), UnityEngine.Gizmos.drawn[2].at);
    }
}
