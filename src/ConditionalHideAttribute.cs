using System;
using UnityEngine;

/// <summary>
/// Oculta o desactiva un campo en el inspector según el campo booleano que se nombra. Solo el
/// editor lo lee; en el juego no hace nada.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class ConditionalHideAttribute : PropertyAttribute
{
    public string campoCondicional;
    public bool ocultarEnInspector;
    public bool inverso;

    public ConditionalHideAttribute(string campoCondicional, bool ocultarEnInspector = false, bool inverso = false)
    {
        this.campoCondicional = campoCondicional;
        this.ocultarEnInspector = ocultarEnInspector;
        this.inverso = inverso;
    }
}
