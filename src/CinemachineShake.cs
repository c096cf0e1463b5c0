using UnityEngine;
using Cinemachine;

/// <summary>
/// Hace temblar la camara virtual de su objeto con el ruido de Cinemachine y la deja quieta
/// cuando pasa el tiempo del temblor.
/// </summary>
public class CinemachineShake : MonoBehaviour
{
    private CinemachineVirtualCamera cmVirtualCamera;
    private float tiempoDeTemblor;

    void Awake()
    {
        cmVirtualCamera = GetComponent<CinemachineVirtualCamera>();
    }

    public void Shake(float intensidad, float tiempo)
    {
        cmVirtualCamera.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>().m_AmplitudeGain = intensidad;
        tiempoDeTemblor = tiempo;
    }

    // Update is called once per frame
    void Update()
    {
        if (tiempoDeTemblor > 0)
        {
            tiempoDeTemblor -= Time.deltaTime;
            if (tiempoDeTemblor <= 0)
            {
                cmVirtualCamera.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>().m_AmplitudeGain = 0f;
            }
        }
    }
}
