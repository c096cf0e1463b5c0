using UnityEngine;

/// <summary>
/// Reproduce sonidos sueltos en un punto de la escena.
/// </summary>
public static class SoundManager
{
    /// <summary>
    /// Crea un objeto temporal con un AudioSource en la posicion, le pone el clip y el volumen del
    /// Sonido y lo destruye cuando el clip termina. Con variarTono el tono cambia un poco, para
    /// que los golpes que se repiten no suenen siempre igual.
    /// </summary>
    public static void CrearSonido(Sonido sonido, Vector3 posicion, bool variarTono)
    {
        GameObject objetoDeSonido = new GameObject("Sonido " + sonido.clip.name);
        objetoDeSonido.transform.position = posicion;
        AudioSource audioSource = objetoDeSonido.AddComponent<AudioSource>();
        audioSource.clip = sonido.clip;
        audioSource.volume = sonido.volumen;
        if (variarTono)
        {
            audioSource.pitch = Random.Range(0.9f, 1.1f);
        }
        audioSource.Play();
        Object.Destroy(objetoDeSonido, sonido.clip.length);
    }
}
