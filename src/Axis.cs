using UnityEngine;

/// <summary>
/// Lee la cruceta y el stick izquierdo como pulsaciones: cada direccion es verdadera solo en el
/// frame en que su eje pasa la zona muerta hacia ese lado, asi que un empujon mueve el menu una
/// sola opcion.
/// </summary>
public static class Axis
{
    const float zonaMuerta = 0.5f;

    class Eje
    {
        readonly string nombre;
        int ultimoFrame = -1;
        float anterior, actual;

        public Eje(string nombre)
        {
            this.nombre = nombre;
        }

        // El valor se lee una sola vez por frame, asi que varios scripts pueden preguntar lo mismo.
        public bool Empujado(float lado)
        {
            if (ultimoFrame != Time.frameCount)
            {
                ultimoFrame = Time.frameCount;
                anterior = actual;
                actual = Input.GetAxisRaw(nombre);
            }
            return actual * lado > zonaMuerta && anterior * lado <= zonaMuerta;
        }
    }

    public static class Dpad
    {
        static readonly Eje x = new Eje("Dpad X"), y = new Eje("Dpad Y");

        public static bool Up() { return y.Empujado(1f); }
        public static bool Down() { return y.Empujado(-1f); }
        public static bool Left() { return x.Empujado(-1f); }
        public static bool Right() { return x.Empujado(1f); }
    }

    public static class LeftStick
    {
        static readonly Eje x = new Eje("Horizontal");

        public static bool Left() { return x.Empujado(-1f); }
        public static bool Right() { return x.Empujado(1f); }
    }
}
