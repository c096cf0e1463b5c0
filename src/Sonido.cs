using UnityEngine;

/// <summary>
/// Un clip de sonido con su volumen, como se asigna en el inspector de cada personaje.
/// </summary>
[System.Serializable]
public class Sonido
{
    public AudioClip clip;
    [Range(0f, 1f)] public float volumen = 1f;
}
