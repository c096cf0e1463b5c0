using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the host's scenes on the stand-in's frame loop, as the player would.</summary>
static class Escena
{
    public static void Menu()
    {
        Escenas.Registrar();
        Engine.Start("Menu Principal");
        Engine.Frame();
    }

    /// <summary>The level, entered from the menu so that it has the Game Master.</summary>
    public static Player Nivel()
    {
        Menu();
        SceneManager.LoadScene("SampleScene");
        Engine.Frames(2);
        return GameObject.Find("Licarion").GetComponent<Player>();
    }

    /// <summary>Holds the buttons for some frames, then releases them.</summary>
    public static void Pulsar(int frames, params string[] botones)
    {
        foreach (string b in botones) Input.SetButton(b, true);
        Engine.Frames(frames);
        foreach (string b in botones) Input.SetButton(b, false);
    }

    /// <summary>Runs frames until the condition holds, and fails if it never does.</summary>
    public static void Hasta(System.Func<bool> condicion, int maximo = 600)
    {
        for (int i = 0; i < maximo && !condicion(); i++) Engine.Frame();
        Assert.True(condicion());
    }
}

static class Campos
{
    public static T Leer<T>(object o, string campo) => (T)Escenas.Leer(o, campo);

    /// <summary>Puts a character somewhere else at rest, as if it had walked there.</summary>
    public static void Mover(Component c, float x, float y = 1)
    {
        c.transform.position = new Vector3(x, y, 0);
        c.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        Engine.Frames(2);
    }
}
