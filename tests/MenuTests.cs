/*
 * Checks the main menu: the selection moves with buttons and the D-pad axis and wraps around four
 * options, the chosen option's font follows it, Submit on option 0 enters the level and Submit on
 * option 3 stops the engine. Seleccionada reads the Game Master's private option list and joins
 * the font names, so "Seleccionada" marks the chosen option.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using Xunit;

public class MenuTests
{
    static string Seleccionada()
    {
        var opciones = (GameObject[])Escenas.Leer(GameMaster.instancia, "opcionesMenuPrincipal");
        return string.Join(",", opciones.Select(o => o.GetComponent<TextMeshProUGUI>().font.name));
    }

    [Fact]
    public void LaSeleccionDaLaVueltaYLasFuentesLaSiguen()
    {
        Escena.Menu();
        Assert.Equal("Seleccionada,Normal,Normal,Normal", Seleccionada());
        // Up from option 0 wraps to option 3, and the cursor moves to (0, -1.5, 0).
        Escena.Pulsar(1, "Menu Up");
        Engine.Frame();
        Assert.Equal("Normal,Normal,Normal,Seleccionada", Seleccionada());
        Assert.Equal(new Vector3(0, -1.5f, 0), GameObject.Find("Cursor").transform.position);
        Escena.Pulsar(1, "Menu Down");
        Engine.Frame();
        Assert.Equal("Seleccionada,Normal,Normal,Normal", Seleccionada());
        // Holding the D-pad axis down for three frames moves the selection one step, to option 1.
        Input.SetAxis("Dpad Y", -1);
        Engine.Frames(3);
        Input.ReleaseAll();
        Engine.Frame();
        Assert.Equal("Normal,Seleccionada,Normal,Normal", Seleccionada());
        // The cursor is still moving down a frame later, so it glides toward the option rather
        // than jumping.
        Vector3 antes = GameObject.Find("Cursor").transform.position;
        Engine.Frame();
        Assert.True(GameObject.Find("Cursor").transform.position.y < antes.y);
    }

    [Fact]
    public void SubmitEnCeroEntraAlNivelConUnSoloGameMaster()
    {
        Escena.Menu();
        Escena.Pulsar(1, "Submit");
        // Submit puts the panel in TransicionMenu 2 at once; the scene changes within 70 frames.
        Assert.True(GameObject.Find("Panel").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("TransicionMenu 2"));
        Engine.Frames(70);
        Assert.Equal("SampleScene", SceneManager.GetActiveScene().name);
        Assert.Single(Object.FindObjectsOfType<GameMaster>());
        Assert.NotNull(GameObject.Find("Licarion"));
        // Returning to the menu must still leave exactly one Game Master.
        SceneManager.LoadScene("Menu Principal");
        Engine.Frames(2);
        Assert.Single(Object.FindObjectsOfType<GameMaster>());
        // The kept Game Master works the reloaded menu's own options and panel.
        Escena.Pulsar(1, "Menu Down");
        Assert.Equal("Seleccionada", GameObject.Find("Opcion 1").GetComponent<TextMeshProUGUI>().font.name);
        Escena.Pulsar(1, "Menu Up");
        Escena.Pulsar(1, "Submit");
        Engine.Frames(70);
        Assert.Equal("SampleScene", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void SubmitEnTresSale()
    {
        Escena.Menu();
        // Up from option 0 selects option 3, whose Submit ends the run, seen as Engine.Running
        // false.
        Escena.Pulsar(1, "Menu Up");
        Escena.Pulsar(1, "Submit");
        Assert.False(Engine.Running);
    }
}
