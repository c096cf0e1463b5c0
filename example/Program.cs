using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

/// <summary>
/// Does the Unity player's part: loads "Menu Principal", then reads lines of input. A line holds
/// items separated by commas for a number of frames ("N:" in front, 1 by default), then releases
/// them: "Name=value" sets an axis, "key:Name" holds a KeyCode, anything else holds a button.
/// After each line it prints a short view of the screen.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Escenas.Registrar();
        Engine.Start("Menu Principal");
        Engine.Frame();
        Console.WriteLine(Vista());
        string linea;
        while (Engine.Running && (linea = Console.ReadLine()) != null)
        {
            int frames = 1;
            int dosPuntos = linea.IndexOf(':');
            if (dosPuntos > 0 && int.TryParse(linea.Substring(0, dosPuntos), out int n))
            {
                frames = n;
                linea = linea.Substring(dosPuntos + 1);
            }
            foreach (string item in linea.Split(',').Select(s => s.Trim()).Where(s => s.Length > 0))
            {
                if (item.Contains('=')) Input.SetAxis(item.Split('=')[0].Trim(), float.Parse(item.Split('=')[1], CultureInfo.InvariantCulture));
                else if (item.StartsWith("key:")) Input.SetKey(Enum.Parse<KeyCode>(item.Substring(4)), true);
                else Input.SetButton(item, true);
            }
            Engine.Frames(frames);
            Input.ReleaseAll();
            Console.WriteLine(Vista());
        }
    }

    /// <summary>The scene, the menu selection, the hero, each NPC, each dialogue bubble shown and the HUD.</summary>
    public static string Vista()
    {
        string escena = SceneManager.GetActiveScene().name;
        if (!Engine.Running) return "[" + escena + "] fin";
        if (escena == "Menu Principal")
        {
            GameObject[] opciones = (GameObject[])Escenas.Leer(GameMaster.instancia, "opcionesMenuPrincipal");
            TMP_FontAsset seleccionada = ((TMP_FontAsset[])Escenas.Leer(GameMaster.instancia, "fuentes"))[1];
            TextMeshProUGUI elegida = opciones.Select(o => o.GetComponent<TextMeshProUGUI>()).FirstOrDefault(t => t.font == seleccionada);
            return "[Menu Principal] menu: > " + (elegida == null ? "-" : elegida.text);
        }
        string vista = "[" + escena + "]";
        foreach (Characters c in GameObject.FindObjectsOfType<Characters>())
        {
            Vector3 p = c.transform.position;
            vista += $"\n  {c.gameObject.name} ({p.x:0.00}, {p.y:0.00})";
            if (c is Player j && !(bool)Escenas.Leer(c, "npc"))
            {
                vista += $" {j.nuevoEstado} salud {j.saludActual}/{j.saludMax} aguante {j.aguanteActual:0} flechas {j.carcajActual}";
            }
            else
            {
                vista += $" {c.estado}" + ((bool)Escenas.Leer(c, "hostil") ? $" vida {Escenas.Leer(c, "vidaActual")}" : "");
            }
            GameObject globo = (GameObject)Escenas.Leer(c, "globoDeDialogo");
            if (globo.activeInHierarchy)
            {
                var texto = ((GameObject)Escenas.Leer(c, "dialogo")).GetComponent<TextMeshProUGUI>().text;
                var locutor = ((GameObject)Escenas.Leer(c, "locutor")).GetComponent<TextMeshProUGUI>().text;
                vista += $"\n    {locutor}: \"{texto}\"";
            }
        }
        Animator Hud(string nombre) => GameObject.Find(nombre).GetComponent<Animator>();
        string orbes = string.Join(",", Enumerable.Range(0, 5).Select(i => Hud("Orbe " + i).GetCurrentAnimatorStateInfo(0))
            .Select(e => new[] { "StandBy", "Generar", "Reposo", "Disminuir", "Restablecer" }.First(e.IsName)));
        return vista + $"\n  HUD: vida {Hud("Orbe de Vida").GetFloat("Ids")} magia {Hud("Orbe de Aguante").GetFloat("value")}"
            + $" escudo {Hud("Escudo").GetInteger("Born")} listo {Hud("Logo del Escudo").GetBool("ShieldIsReady")} orbes {orbes}";
    }
}
