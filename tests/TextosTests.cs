/*
 * Loads the Spanish texts into the Game Master's six lists and checks each: names indexed by the
 * Personajes enum with one entry per value, dialogues, four menu entries, zones, tutorials and
 * skills. Loading "EN" is expected to throw NullReferenceException.
 */
using UnityEngine;
using Xunit;

public class TextosTests
{
    [Fact]
    public void CargarTextosLlenaLasSeisListasYFallaSinArchivos()
    {
        Escena.Menu();
        GameMaster gm = GameObject.Find("Game Master").GetComponent<GameMaster>();
        gm.CargarTextos("ES");
        Assert.Equal("Licarion", gm.nombres.lista[(int)Characters.Personajes.Licarion].nombre);
        Assert.Equal(System.Enum.GetValues(typeof(Characters.Personajes)).Length, gm.nombres.lista.Count);
        Assert.Equal("Aldeano", gm.dialogos.lista[0].locutor);
        Assert.NotEmpty(gm.dialogos.lista[4].textoDelDialogo);
        Assert.Equal(4, gm.menus.lista.Count);
        Assert.NotEmpty(gm.zonas.lista);
        Assert.NotEmpty(gm.tutoriales.lista);
        Assert.NotEmpty(gm.habilidades.lista);
        Assert.Throws<System.NullReferenceException>(() => gm.CargarTextos("EN"));
    }
}
